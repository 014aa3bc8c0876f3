/*
 * Picks a locale at startup and serves localized strings from a shared ILocaManager. Awake reads
 * the system locale, and SetLocale passes it through the mappings and supportedLocales and loads
 * the matching text resource. The static GetString and Exists look ids up in whatever text was
 * loaded last. All the static members go through instance, which the constructor sets, so a
 * component must have been constructed before they are used.
 */
using UnityEngine;
using System;
using BrinozaTools;

public class  LocaManager : MonoBehaviour
{
    public static string baseFileName = "xml/loca_";


	public	string				locale				= "en";
	public	string[]			supportedLocales	= null;
	public	LocaMapping[]		mappings			= null;
	
	
	
	[Serializable]
	public sealed class LocaMapping
	{
		public	string	requestedLoca	= null;
		public	string	usedLoca		= null;
	}
	
	
	static	ILocaManager		locaMgr	= null;
	static	LocaManager			instance	= null;
	
	
	
	/// <summary>
	/// Each new instance overwrites the static reference, so the last one created is the one used.
	/// </summary>
	public LocaManager()
	{
		// allow a single instance
		instance	= this;
	}


	public static void InitForEditor()
	{
		instance.Awake();
	}

	public void Awake()
	{
		// init localization
		locaMgr	= ILocaManager.Instance();
		
		
		// init locale
		// use first from supported if unsupported
        string systemLocale = SystemLocaleWrapper.GetPreferredLocale();

        // Examples: zh-Hans or anything else containing zh loads cn, exactly jp loads ja, and an
        // empty or null answer keeps the locale set in the inspector.
        if (systemLocale == null || systemLocale==string.Empty )
        {
            SetLocale(locale);
        }
        else if (systemLocale.Contains("zh"))
        {
            //chinese has to be handled differently as it has 2 prefferd locales
            SetLocale("cn");
        }
        else if (systemLocale.CompareTo("jp") == 0)
        {
            //loca folder uses japanese aswell
            SetLocale("ja");
        }
        else
        {
            SetLocale(systemLocale);
        }
	}
	
	 
	public static string GetString( string _id )
	{
		if (_id==null || _id==string.Empty)
		{
			Debug.LogError("empty loca id");
			return "ERROR";
		}
	
		// Ids without a dot get the Default section: Title becomes Default.Title, and a miss
		// returns UNKNOWN_LOCA_Default.Title.
		if (_id.IndexOf('.') == -1)
			_id = "Default." + _id;

		string	loca	= locaMgr[ _id ];
		
		if (loca==null)
			return "UNKNOWN_LOCA_" + _id;
		
		loca	= loca.Replace ("%BREAK%","\n");
		
		return loca;
	}
	
	
	public static bool Exists( string _id )
	{
		if (_id.IndexOf('.') == -1)
			_id = "Default." + _id;

		string	loca	= locaMgr[ _id ];
		
		if (loca == null)
		{
			return false;
		}
			
		return true;
	}

	public static string GetLocale()
	{
		return instance.locale;
	}
	
	public static void SetLocale(string _locale)
	{
		instance.locale		= ValidateLocale( _locale );
        Debug.Log("set locale: " + instance.locale + " (requested locale was: " + _locale + ")");

        // The resource path is baseFileName plus the validated locale, e.g. xml/loca_de.
        TextAsset locaFile = (TextAsset)Resources.Load(baseFileName + instance.locale);		
	
		locaMgr.LoadFromText( locaFile.bytes );
	}
	

	/// <summary>
	/// Only the first matching mapping applies, and its target must also be listed in
	/// supportedLocales; otherwise the current locale is kept, e.g. requesting de with only en and
	/// fr supported returns the existing en.
	/// </summary>
	private static string ValidateLocale( string _desiredLocale )
	{
		// 1st check for loca mapping
		if (instance.mappings != null)
		{
			for ( int i=0; i<instance.mappings.Length; i++)
			{
				if (instance.mappings[i].requestedLoca == _desiredLocale)
				{
					string	mappedLocale = instance.mappings[i].usedLoca;
					
					Debug.Log("loca mapping triggered: "+_desiredLocale+" -> "+mappedLocale);
					
					_desiredLocale = mappedLocale;
					break;
				}
			}
		}
		
		
		
		// 2nd check for valid locale
		for ( int i=0; i<instance.supportedLocales.Length; i++)
		{
			if (instance.supportedLocales[i]==_desiredLocale)
				return _desiredLocale;
		}
		
		return instance.locale;
	}	
}
