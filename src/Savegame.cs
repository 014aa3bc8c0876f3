/*
 * Keeps the save state of every registered ISavedata object in one RC4-encrypted file. Objects
 * join through AddClass. Load decrypts the file into id/data pairs and hands each object its
 * string, and Save collects fresh strings and writes them back. Save does nothing until Load has
 * run, and StartGame performs that load once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class SavegameData
{
	public int		id;
	public string	data;
	
	public SavegameData (int _id, string _data)
	{
		id = _id;
		data = _data;
	}
}

public class Savegame : MonoBehaviour 
{
	public static Savegame	instance;

	public string			savegameName = string.Empty;
	public string			savegameKey = string.Empty;
	
	private static List<ISavedata>		saveClasses;
	private static List<SavegameData>	savedata;
	
	public static bool loaded
	{
		get;
		protected set;
	}

	public static char dataVersion = '1';
	
	private void Awake ()
	{
		instance = this;

		DontDestroyOnLoad(this.gameObject);
		
		savedata = new List<SavegameData>();
	    instance.savegameName += "_full";
		
		loaded = false;
	}

	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}
	
	public static void Load()
	{
		Debug.Log("LOAD!!!");
		
		savedata = new List<SavegameData>();
		
		if (!File.Exists(Game.GetPath(instance.savegameName)))
		{
			// Without a file, each class gets version zero and an empty string, so it keeps its
			// defaults.
			for (int i=0; i < saveClasses.Count; i++)
				saveClasses[i].SetSaveData((char)0, string.Empty);
		}
		else
		{
			RC4Engine enc = new RC4Engine(instance.savegameKey);
			
			string content;
		
			using (StreamReader streamReader = new StreamReader(Game.GetPath(instance.savegameName), Encoding.Unicode))
			{
				content = streamReader.ReadToEnd();
			}
			
			// The first character is the format version, which Save writes before the encrypted
			// text.
			char version = content[0];			
			enc.CryptedText = content.Remove(0,1);
			enc.Decrypt();
			
			string[] lines = enc.InClearText.Split('\n');
			// Lines pair up as id, then data. Save ends each entry with a newline, so halving
			// drops the trailing empty piece: two entries give five pieces and a count of 2. A
			// data string containing a newline would shift every pair after it.
			int count = lines.Length / 2;
			for (int i = 0; i < count; i ++)
			{
				Savegame.savedata.Add(new SavegameData(Convert.ToInt32(lines[i*2]), lines[i*2+1]));
			}
			
			instance.DistributeSaveData();
		}
		
		loaded = true;
	}
	
	public static void Save()
	{
		if (!loaded)
		{
			Debug.Log("NO SAVE, CAUSE NOT LOADED!!!");
			return;
		}
		
		Debug.Log("SAVE!!!");
		
		// Writing to a temporary file first means the old save is deleted only after the new
		// content is complete.
		FileInfo temp = new FileInfo(Game.GetPath("temp.sv"));
		RC4Engine enc = new RC4Engine(instance.savegameKey);
		
		if (temp.Exists)
			temp.Delete();
			
		using (StreamWriter streamWriter = new StreamWriter(Game.GetPath("temp.sv"), false, Encoding.Unicode)) 
		{
			streamWriter.Write(dataVersion);
			
			instance.CollectSaveData();
			
			string clear = string.Empty;
			
			foreach (SavegameData data in savedata)
			{
				clear += data.id + "\n" + data.data + "\n";
			}
			
			enc.InClearText = clear;
			enc.Encrypt();
			
			streamWriter.Write(enc.CryptedText);
		}
				
		FileInfo save = new FileInfo(Game.GetPath(instance.savegameName));
		if (save.Exists)
			save.Delete();
		
		File.Move(Game.GetPath("temp.sv"), Game.GetPath(instance.savegameName));
	}
	
	public static void AddClass(ISavedata _classInstance)
	{
		// Created here rather than in Awake, so registration also works before Savegame.Awake
		// runs.
		if (saveClasses == null)
			saveClasses = new List<ISavedata>();

		foreach (ISavedata data in saveClasses)
		{
			// A duplicate saveId is rejected with an error, and the first object keeps its slot.
			if (data.saveId == _classInstance.saveId)
			{
				Debug.LogError("Savegame: id of " + _classInstance + " is identical to " + data);
				return;
			}
		}
		
		Debug.Log("SAVE CLASS added: " + _classInstance.gameObject.name + 
			" (" + _classInstance.saveId.ToString() + ")");
		
		saveClasses.Add(_classInstance);
	}
	
	private void CollectSaveData()
	{
		// Entries whose ids have no registered class stay in savedata and are written out again
		// unchanged.
		foreach (ISavedata data in saveClasses)
		{
			SetSaveData(data.saveId, data.GetSaveData());
		}
	}
	
	private void DistributeSaveData()
	{
		foreach (ISavedata data in saveClasses)
		{
			// Each class is given the static dataVersion, not the character read from the file.
			data.SetSaveData(dataVersion, GetSaveData(data.saveId));
		}
	}
	
	private void SetSaveData(int _id, string _data)
	{
		foreach (SavegameData data in savedata)
		{
			if (data.id == _id)
			{
				data.data = _data;
				return;
			}
		}
		
		savedata.Add(new SavegameData(_id, _data));
	}
	
	private string GetSaveData(int _id)
	{
		foreach (SavegameData data in savedata)
		{
			if (data.id == _id)
			{
				return data.data;
			}
		}
		
		// A missing id yields an empty string, which Progress.SetSaveData treats as no data.
		Debug.LogError("No SaveData found for " + _id);
		
		return string.Empty;
	}
	
	public static bool StartGame ()
	{
		// Returns true only on the call that performs the first load.
		if (!loaded)
		{
			Load();
			return true;
		}
			
		return false;
	}
}
