using UnityEngine;


public class GuiScaling:MonoBehaviour {
	
	private static GuiScaling instance = null;


	/* Ablauf zur Berechnung:
	   1. Realgroesse von Breite/Hoehe/ScreenRect/Diagonale get.
	   2. Faktor berechnen.
	   3. ScaledGroessen und Matrix berechnen.
	   4. Diagonalen berechnen.
	*/
    public static	float	realWidth {get; protected set;}
    public static	float	realHeight {get; protected set;}
    public static	Rect	realScreenRect {get; protected set;}
    public static	float	realDiagonal {get; protected set;}
	

    public static	float	scaledWidth {get; protected set;}
    public static	float	scaledHeight {get; protected set;}
    public static	float	scaledDiagonal {get; protected set;}
    public static	Rect	scaledScreenRect {get; protected set;}
    public static	Rect	scaledScreenSquare {get; protected set;}
    
    public static	float	factor {get; protected set;}
    public static	Matrix4x4 matrix {get; protected set;}
	
	
	public void Awake()
    {
		// merken und nicht mehrmals aufrufen
		if (instance != null) {
			// A second GuiScaling removes only its own component, so the static values are
			// computed once, by the first Awake, and are not recomputed later.
			Destroy(this);
			return;
		}
		instance = this;

		// get Real-Groessen
	    if(Screen.width > Screen.height) {
	        // The longer screen side is always treated as width, so the values assume landscape
	        // even when the screen reports portrait.
	        realWidth = Screen.width;
	        realHeight = Screen.height;
	    } else {
	        realWidth = Screen.height;
	        realHeight =  Screen.width;
	    }

	    // Factor
	    // take height always to avoid difference in y, then if the x would be negative use x-factor
	    factor = (((realHeight/768f) <= (realWidth/1024f) ? (realHeight/768f) : (realWidth/1024f)));

	    // Calc the matrix
	    scaledWidth = (realWidth/factor);
	    // The factor is the smaller of height/768 and width/1024, so the scaled space is at least
	    // 1024x768 with one side exact. For example, 1920x1080 gives a factor of 1.40625 and a
	    // scaled size of 1365.33x768.
	    scaledHeight = (realHeight/factor);
	    matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(factor, factor, 1f));
		
		// berechne scaled rect / quad
		scaledScreenRect = new Rect(0, 0, scaledWidth, scaledHeight);
		// This is a centered square whose side is scaledHeight. With a scaled width of 1365.33, x
		// is 298.67.
		scaledScreenSquare = new Rect((scaledWidth-scaledHeight)*0.5f, 0, scaledHeight, scaledHeight);
	    
	    // berechne Diagonalen
	    scaledDiagonal = Mathf.Sqrt((scaledWidth*scaledWidth)+(scaledHeight*scaledHeight));
	    realDiagonal = Mathf.Sqrt((realWidth*realWidth)+(realHeight*realHeight));
		
		
		// get realScreenRect
		realScreenRect = new Rect(0,0,realWidth, realHeight);
    }
	
    #region statische Funktion
	///<summary>
	/// Der Screenpunkt wird im scaled DeviceSystem ueberueft ob dahrin?
    ///<param name="_pos">Screenpunkt</param>
    ///<param name="_rect">Scale.rect</param>
	///</summary>
	public static bool IsFingerInScaledRect (Vector2 _pos, Rect _rect) {
		// This flips the screen point against realHeight to a top-left origin, divides by factor,
		// then makes it relative to the rect. Points on the edge count as inside.
		Vector2 posInScaledSpace = new Vector2( _pos.x / factor - _rect.x, (realHeight - _pos.y)/factor - _rect.y);
		// prueft ob es im X Bereich ist
		if (posInScaledSpace.x < 0 || posInScaledSpace.x > _rect.width)
			return false;
		// im Y Bereich
		if (posInScaledSpace.y < 0 || posInScaledSpace.y > _rect.height)
			return false;
		// jetzt kanns nur also im Rect sein.
		return true;
	}
	
	///<summary>
	/// Die Skalierungsmatrix setzen, und wieder zuruecksetzen.
    ///<param name="_set">bool</param>
	///</summary>
	public static void SetScaling (bool _set) {
		// GUI.matrix persists, so call this with false after drawing, or later GUI calls stay
		// scaled.
		GUI.matrix = _set ? matrix : Matrix4x4.identity;
	}
	
	
    /// <summary>
    /// Hilfsmethode wenn die StyleBox im Scaled Space erstellt wird
    /// </summary>
	public static Rect CreateRectScaled (float _x, float _y, float _width, float _height) {
		Rect rect;
		rect = new Rect();
		// A width or height of zero or less means the full scaled size.
		rect.width = _width > 0 ? _width : GuiScaling.scaledWidth;
		rect.height = _height > 0 ? _height : GuiScaling.scaledHeight;

		// An x or y of zero or less centers the rect. For example, a width of 400 on 1365.33 gives
		// x 482.67.
		rect.x = _x > 0 ? _x : (GuiScaling.scaledWidth - rect.width)*0.5f;
		rect.y = _y > 0 ? _y : (GuiScaling.scaledHeight - rect.height)*0.5f;
		return rect;
	}
	#endregion
}
