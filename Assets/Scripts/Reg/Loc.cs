/*
 * Loads tab-separated id and text lines from loc/strings.txt into parallel lists on first lookup;
 * unknown ids yield an empty string, and duplicate ids resolve to the first line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using UnityEngine;

public class Loc: MonoBehaviour {

	public static string[] LocStrings;
	
	public static List<string> StringId;
	public static List<string> StringTxt;

	/// <summary>
	/// Swaps itself for an empty delegate after the first call, so later lookups skip the check.
	/// </summary>
	public static Action CheckInit = delegate {
		if (StringId == null) {
			Init ();
		}
		CheckInit = delegate { };
	};

	public static void Init() {

		if (StringId != null)
			return;

		string locStringsMap = Reg.FileReader.ReadFile(Path.Combine(Application.streamingAssetsPath,"loc/strings.txt"));

		LocStrings = locStringsMap.Split('\n');

		StringId = new List<string>();
		StringTxt = new List<string>();

		foreach (string line in LocStrings) {
			string[] sL = line.Split('\t');
			StringId.Add(sL[0]);
			StringTxt.Add(sL.Length > 1 ? sL[1].Replace("\\n", "\n") : string.Empty);
		}

	}

	public static string GetString(string _id) {
		CheckInit();
		int index = StringId.IndexOf(_id);
		return index == -1 ? string.Empty : StringTxt[index];
	}

	public static string GetStringWOR(string _id) {
		CheckInit();
		int index = StringId.IndexOf(_id);
		// Cuts at the first '\r', removing a carriage return left by splitting CRLF files on '\n'.
		return index == -1 ? string.Empty : StringTxt[index].Split('\r')[0];
	}

}
