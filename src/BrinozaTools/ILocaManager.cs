using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BrinozaTools
{
	/// <summary>
	/// The texts of one locale, read from the loca XML: &lt;loca&gt;&lt;text id="Default.key"&gt;...&lt;/text&gt;&lt;/loca&gt;.
	/// </summary>
	public class ILocaManager
	{
		private static ILocaManager			instance;
		
		private Dictionary<string, string>	texts = new Dictionary<string, string>();
		
		public static ILocaManager Instance()
		{
			if (instance == null)
				instance = new ILocaManager();
			
			return instance;
		}
		
		/// <summary>
		/// The text of an id, null when the locale has none.
		/// </summary>
		public string this[string _id]
		{
			get
			{
				string text;
				return texts.TryGetValue(_id, out text) ? text : null;
			}
		}
		
		public void LoadFromText(byte[] _data)
		{
			XmlDocument document = new XmlDocument();
			document.Load(new MemoryStream(_data));
			
			texts.Clear();
			foreach (XmlElement text in document.DocumentElement.GetElementsByTagName("text"))
				texts[text.GetAttribute("id")] = text.InnerText;
		}
	}
}
