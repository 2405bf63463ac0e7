/*
 * Holds a player's progress as an XML-serializable object: best pigment counts, times and dust for
 * each level, feats, the world-map level, a previous pigment count and three purple puzzle values.
 * Save writes it as plain XML in the editor and as a Rijndael-encrypted XML stream elsewhere. Load
 * tries the XML file first in the editor, then the encrypted file, and returns null if neither
 * exists or reading throws. The per-level getters and setters work on currentLevel, which is
 * private and so not serialized; SetLevel has to run before them after every load. In Level, -1
 * marks a value never recorded.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
 
[System.Serializable]
[XmlRoot("SaveData")]
public class SaveScript {
	/// <summary>
	/// Appended to the path given to Save and Load, so one base path names both the XML file and
	/// the encrypted file.
	/// </summary>
	static public string xmlFileExt = ".xml";
	static public string saveFileExt = ".dat";
 
	/// <summary>
	/// Starts as string.Empty so Save can tell a first save from a later one.
	/// </summary>
	[XmlElement("Create")]
	public string created = string.Empty;
 
	[XmlElement("Updated")]
	public string updated;

	[XmlElement("WorldMapLevel")]
	public string wmlevel;

	[XmlElement("WorldMapPreviousPixies")]
	public int wmPreviousPixies;

	private Level currentLevel;

	[XmlElement("PurplePuzzle01")]
	public int purple_puzzle_01 = -1;

	[XmlElement("PurplePuzzle02")]
	public int purple_puzzle_02 = -1;

	[XmlElement("PurplePuzzle03")]
	public int purple_puzzle_03 = -1;

	[XmlArray("Levels"),XmlArrayItem("Level")]
	public List<Level> Levels = new List<Level>();
	
	[XmlArray("Feats"),XmlArrayItem("Feat")]
	public List<Feat> Feats = new List<Feat>();

	public void Save(string path) {
		// Digits from the year down to ten-thousandths of a second, with fixed widths, so a later
		// save's string also sorts later.
		updated = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
		// Only the first save sets created; a loaded object keeps its earlier value.
		if(created == string.Empty) {
			created = updated;
		}
			
		try {
			if(Application.isEditor) {
				XmlSerializer serializer = new XmlSerializer(typeof(SaveScript));
				using(var stream = new FileStream(path+xmlFileExt,FileMode.Create)) {
					serializer.Serialize(stream,this);
					Debug.Log("Saved xml");
				}
			}
			else {
				// The key bytes are the UTF-16 encoding of the string, two per character, and the
				// same bytes serve as both key and IV. Load must derive them the same way to
				// decrypt.
				UnicodeEncoding encoding = new UnicodeEncoding();
				byte[] key = encoding.GetBytes("KEY_HERE");
				RijndaelManaged myRijndael = new RijndaelManaged();
         
				XmlSerializer serializer = new XmlSerializer(typeof(SaveScript));
				using(var stream = new FileStream(path+saveFileExt,FileMode.Create)) {
					// Disposing the CryptoStream writes the final padded block, so it has to close
					// inside the FileStream's using.
					using(var cStream = new CryptoStream(stream,myRijndael.CreateEncryptor(key,key),CryptoStreamMode.Write)) {
						serializer.Serialize(cStream,this);
						Debug.Log("Saved encrypted");
					}
				}
			}
		}
		catch(System.Exception e) {
			// Errors are only logged, never rethrown, so callers get no sign that a save failed.
			Debug.Log("Couldnt save! "+path);
			Debug.Log(e.InnerException);
		}
	}
 
	static public SaveScript Load(string path) {
		try {
			// When no XML file exists, the editor falls through to the encrypted file below.
			if(Application.isEditor) {
				XmlSerializer serializer = new XmlSerializer(typeof(SaveScript));
				if(File.Exists(path+xmlFileExt)) {
					using(var stream = new FileStream(path+xmlFileExt,FileMode.Open)) {
						return serializer.Deserialize(stream) as SaveScript;
					}
				}
			}
			XmlSerializer serializer2 = new XmlSerializer(typeof(SaveScript));
			if(File.Exists(path+saveFileExt)) {
				Debug.Log("found "+path+saveFileExt);
				using(var stream = new FileStream(path+saveFileExt,FileMode.Open)) {
					UnicodeEncoding encoding = new UnicodeEncoding();
					byte[] key = encoding.GetBytes("KEY_HERE");
					RijndaelManaged myRijndael = new RijndaelManaged();
					var cStream = new CryptoStream(stream,myRijndael.CreateDecryptor(key,key),CryptoStreamMode.Read);
					return serializer2.Deserialize(cStream) as SaveScript;
				}
			}
			// Null when neither file exists, the same result as a failed read.
			return null;
		}
		catch(System.Exception e) {
			Debug.Log("Couldnt load! "+path);
			Debug.Log(e.StackTrace);
			Debug.Log(e.InnerException);
			return null;
		}
	}

	public string GetWMLevel() {
		return wmlevel;
	}

	public void SetWMLevel(string levelName) {
		wmlevel = levelName;
	}

	/// <summary>
	/// Reuses the existing entry for the id, or creates one with every field at -1 and appends it.
	/// A second call with the same id then finds that entry.
	/// </summary>
	internal void SetLevel(string levelId) {
		foreach(Level l in Levels) {
			if(l.id == levelId) {
				currentLevel = l;
				return;
			}
		}

		currentLevel = new Level(levelId);
		Levels.Add(currentLevel);
	}

	internal Level GetCurrentLevel() {
		return currentLevel;
	}

	/// <summary>
	/// Ranks runs by pigments first, then by time. The first time is always kept, a run with more
	/// pigments replaces the time even if slower, and an equal count needs a faster time. For
	/// example, with 3 pigments stored at 40s: (5, 60) stores 60, (3, 35) stores 35, (3, 45)
	/// returns false. It compares against the stored pigments, so it must run before
	/// SetNormalPigments raises them.
	/// </summary>
	internal bool SetNormalTime(float time, int pigments) {
		bool isUpdated = false;
		Debug.Log(currentLevel.normal_pigments+" : "+pigments);
		if(currentLevel.normal_time == -1) {
			currentLevel.normal_time = time;
			isUpdated = true;
		}
		else if(currentLevel.normal_pigments < pigments) {
			currentLevel.normal_time = time;
			isUpdated = true;
		}
		else if(currentLevel.normal_pigments == pigments) {
			if(currentLevel.normal_time > time) {
				currentLevel.normal_time = time;
				isUpdated = true;
			}
		}

		return isUpdated;
	}
	/// <summary>
	/// Same ranking as SetNormalTime, applied to the hard difficulty fields.
	/// </summary>
	internal bool SetHardTime(float time, int pigments) {
		bool isUpdated = false;
		Debug.Log(currentLevel.hard_pigments+" : "+pigments);
		if(currentLevel.hard_time == -1) {
			currentLevel.hard_time = time;
			isUpdated = true;
		}
		else if(currentLevel.hard_pigments < pigments) {
			currentLevel.hard_time = time;
			isUpdated = true;
		}
		else if(currentLevel.hard_pigments == pigments) {
			if(currentLevel.hard_time > time) {
				currentLevel.hard_time = time;
				isUpdated = true;
			}
		}
		
		return isUpdated;
	}

	/// <summary>
	/// Sums both difficulties over a fixed set of level ids; the &gt; 0 checks leave out the -1 of
	/// unplayed difficulties.
	/// </summary>
	internal int GetDemoPigmentsPurple() {
		int pigments = 0;
		foreach(Level l in Levels) {
			if(l.id.Equals("Purple_01") || l.id.Equals("Purple_02") || l.id.Equals("Purple_03") ||  l.id.Equals("Purple_Scroll_01")) {
				if(l.normal_pigments > 0) {
					pigments += l.normal_pigments;
				}
				if(l.hard_pigments > 0) {
					pigments += l.hard_pigments;
				}
			}
		}
		return pigments;
	}

	internal int GetDemoPigmentsBlue() {
		int pigments = 0;
		foreach(Level l in Levels) {
			if(l.id.Equals("Blue_01") || l.id.Equals("Blue_02")) {
				if(l.normal_pigments > 0) {
					pigments += l.normal_pigments;
				}
				if(l.hard_pigments > 0) {
					pigments += l.hard_pigments;
				}
			}
		}
		return pigments;
	}

	/// <summary>
	/// Matches ids by case-insensitive substring, so "purple" counts both "Purple_01" and
	/// "Purple_Scroll_01". It adds 5 more when all three purple puzzle values have been set away
	/// from -1.
	/// </summary>
	internal int GetWorldPigments(string to_world) {
		int pigments = 0;
		foreach(Level l in Levels) {
			if(l.id.ToLower().Contains(to_world.ToLower())) {
				if(l.normal_pigments > 0) {
					pigments += l.normal_pigments;
				}
				if(l.hard_pigments > 0) {
					pigments += l.hard_pigments;
				}
			}
		}

		if(to_world.ToLower().Contains("purple") && purple_puzzle_01 != -1 && purple_puzzle_02 != -1 && purple_puzzle_03 != -1) {
			pigments+=5;
		}

		return pigments;
	}

	/// <summary>
	/// Returns -1 for a level that is listed but has no normal pigments yet, and 0 when the id is
	/// not in the list.
	/// </summary>
	internal int GetNormalPigments(string to_scene) {
		foreach(Level l in Levels) {
			if(l.id == to_scene) {
				return l.normal_pigments;
			}
		}
		
		return 0;
	}

	internal int GetHardPigments(string to_scene) {
		foreach(Level l in Levels) {
			if(l.id == to_scene) {
				return l.hard_pigments;
			}
		}
		
		return 0;
	}

	internal void SetNormalPigments(int pigments) {
		Debug.Log(pigments+" "+currentLevel.id+" "+currentLevel.normal_pigments);
		if(pigments > currentLevel.normal_pigments) {
			currentLevel.normal_pigments = pigments;
		}
	}
	
	internal void SetHardPigments(int pigments) {
		Debug.Log(pigments+" "+currentLevel.id+" "+currentLevel.hard_pigments);
		if(pigments > currentLevel.hard_pigments) {
			currentLevel.hard_pigments = pigments;
		}
	}

	/// <summary>
	/// A null id reads the current level. An unknown id gives 0, while a listed level with no time
	/// yet gives -1.
	/// </summary>
	internal float GetNormalTime(string levelId = null) {
		if(levelId == null) {
			return currentLevel.normal_time;
		}

		foreach(Level l in Levels) {
			if(l.id == levelId) {
				return l.normal_time;
			}
		}
		return 0;
	}
	
	internal float GetHardTime(string levelId = null) {
		if(levelId == null) {
			return currentLevel.hard_time;
		}
		
		foreach(Level l in Levels) {
			if(l.id == levelId) {
				return l.hard_time;
			}
		}
		return 0;
	}

	/// <summary>
	/// Skips only -1 fields, so a level with normal 4 and hard -1 adds 4.
	/// </summary>
	internal int GetTotalPigments() {
		int total = 0;
		foreach(Level l in Levels) {
			if(l.normal_pigments > -1) {
				total += l.normal_pigments;
			}
			if(l.hard_pigments > -1) {
				total += l.hard_pigments;
			}
		}
		
		return total;
	}

	internal int GetNormalDust() {
		return currentLevel.normal_dust;
	}

	/// <summary>
	/// Only ever raises the stored dust, starting from -1.
	/// </summary>
	internal void SetNormalDust(int dust) {
		if(currentLevel.normal_dust < dust) {
			currentLevel.normal_dust = dust;
		}
	}

	internal int GetHardDust() {
		return currentLevel.hard_dust;
	}

	internal void SetHardDust(int dust) {
		if(currentLevel.hard_dust < dust) {
			currentLevel.hard_dust = dust;
		}
	}

	/// <summary>
	/// The bonus in GetWorldPigments depends on all three values being set away from -1.
	/// </summary>
	internal void SavePurplePuzzle(int p1, int p2, int p3) {
		purple_puzzle_01 = p1;
		purple_puzzle_02 = p2;
		purple_puzzle_03 = p3;
	}

	internal void GetPurplePuzzle(out int p1, out int p2, out int p3) {
		p1 = purple_puzzle_01;
		p2 = purple_puzzle_02;
		p3 = purple_puzzle_03;
	}

	internal void SetPreviousPigments(int pigment_count) {
		wmPreviousPixies = pigment_count;
	}

	internal int GetPreviousPigments() {
		return wmPreviousPixies;
	}

	/// <summary>
	/// Returns a count only when it is positive and strictly larger than the other difficulty's.
	/// With normal 3 and hard -1 it gives 3; with 3 and 3 it gives 0.
	/// </summary>
	internal int GetMostPigments() {
		if(currentLevel.normal_pigments > 0 && currentLevel.normal_pigments > currentLevel.hard_pigments) {
			return currentLevel.normal_pigments;
		}
		else if(currentLevel.hard_pigments > 0 && currentLevel.hard_pigments > currentLevel.normal_pigments) {
			return currentLevel.hard_pigments;
		}

		return 0;
	}
}

/// <summary>
/// Stores the results for one level under its id. Each field stays at -1 until the first result for
/// it is recorded.
/// </summary>
[System.Serializable]
public class Level {
	[XmlAttribute("Name")]
	public string id;
	
	[XmlElement("Normal_Pigments")]
	public int normal_pigments = -1;

	[XmlElement("Normal_Time")]
	public float normal_time = -1;

	[XmlElement("Normal_Dust")]
	public int normal_dust = -1;

	[XmlElement("Hard_Pigments")]
	public int hard_pigments = -1;

	[XmlElement("Hard_Time")]
	public float hard_time = -1;

	[XmlElement("Hard_Dust")]
	public int hard_dust = -1;

	/// <summary>
	/// The parameterless constructor is there because XmlSerializer needs it.
	/// </summary>
	public Level() {}
	public Level(string levelId) {
		id = levelId;
	}

	/// <summary>
	/// Counts as completed once either difficulty has recorded pigments, even 0.
	/// </summary>
	internal bool IsCompleted() {
		if(normal_pigments > -1) {
			return true;
		}
		if(hard_pigments > -1) {
			return true;
		}
		
		return false;
	}
}

/// <summary>
/// A feat is recorded by its presence in Feats; complete defaults to true.
/// </summary>
[System.Serializable]
public class Feat {
	[XmlAttribute("Name")]
	public string id;

	[XmlElement("Complete")]
	public bool complete = true;
	
	public Feat() {}
	public Feat(string featName) {
		id = featName;
		complete = true;
	}
}
