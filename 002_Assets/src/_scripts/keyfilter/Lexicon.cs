/*
 * Keeps static word sets in memory and checks text against them: Populate and PopulateBadWords
 * load comma-separated lists, and Filter, FilterBadWord and the name checks then test lowercased,
 * punctuation-stripped words against those tables. The tables must be loaded before any filtering,
 * or no word will match.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

[System.Serializable]
public class Lexicon : MonoBehaviour
{
	public static Hashtable lexicon = new Hashtable();
	public static Hashtable badWords = new Hashtable();
	public static Hashtable badWordPhrases = new Hashtable();
	/// <summary>
	/// Built by Populate from pregex; the filtering methods pass pregex to the static Regex.Replace
	/// instead.
	/// </summary>
	public static Regex pr;
	public static string pregex = "\\p{P}";
	
	public static void Populate(string rawFile)
	{
		string[] entries = rawFile.Split(","[0]);
		
		for(int i = 0; i < entries.Length; i++)
			AddEntry(entries[i]);
		
		pr = new Regex(pregex);
	}
	
	public static void PopulateBadWords(string rawFile)
	{
		string[] entries = rawFile.Split(","[0]);
		
		for(int i = 0; i < entries.Length; i++)
			if (entries[i].Contains(" "))
				badWordPhrases[entries[i]] = 1;
			else
				AddBadWordEntry(entries[i]);
	}
	
	public static void AddEntry(string entry)
	{
		// Keys are lowercased and stripped of newlines here because lookups lower the tested word
		// too. Only keys matter; the value 1 is never read.
		entry = entry.ToLower();
		entry = entry.Replace("\n", string.Empty);
		
		string[] words = entry.Split(" "[0]);				//capture synonyms
		
		foreach(string word in words)
			if (word != string.Empty)
				lexicon[word] = 1;		//dummy data 
	}
	
	public static void AddBadWordEntry(string entry)
	{
		entry = entry.ToLower();
		entry = entry.Replace("\n", string.Empty);
		
		string[] words = entry.Split(" "[0]);				//capture synonyms
		
		foreach(string word in words)
			if (word != string.Empty)
				badWords[word] = 1;		//dummy data 
	}

	/// <summary>
	//	Use this when you already know the expected root word
	//	(for example, passing in the opening prefix of a chat
	//	message replacement)
	//
	//	This saves time on constructing new regex endings when they're already known
	/// </summary>
	
	public static string Filter(string msg, string[] endings)
	{
		string[] unfiltered = msg.Split(" "[0]);
		string filtered = null;
		
		filtered = string.Empty;
		
		foreach (string raw in unfiltered)
		{
			string s = raw.Replace("\n", string.Empty);
			
			string test = s.ToLower();
			// A word is kept when its lowercase, punctuation-free form is a lexicon key; words
			// that match nothing are dropped, and every kept word gets a trailing space.
			if (lexicon.ContainsKey(Regex.Replace(test, pregex, string.Empty)))
				filtered += s + " ";
			else
			{
				// Each ending is used as a regex. With ending "s", "loves," loses "s," and matches
				// "love"; with "ing", "loving" becomes "lov" plus "e".
				foreach(string ending in endings)
				if ( ValidSingleWordNoSpace(s) )	
					if ((lexicon.ContainsKey(Regex.Replace(test, ending + pregex, string.Empty)))		// "I love him"
						|| lexicon.ContainsKey( Regex.Replace(test, ending + "$", string.Empty)+"e" )	// "I was love" -> "I was loving"
					    || lexicon.ContainsKey(Regex.Replace(test, ending + "$", string.Empty)))		// "I was love" -> "I was loving"
					{
						filtered += s + " ";
						break;
					}
			}
		}
				
		return filtered;
	}
	
	public static bool ValidSingleWordNoSpace(string nm)
	{
		if (nm.Contains(" ")) return false;
		
		string ct = nm.ToLower();
		
		foreach(DictionaryEntry de in badWords)
			if (ct.Contains( ((string)de.Key).ToLower() ) ) return false;
		
		return true;
	}
	
	public static string FilteredName(string nm)
	{
		// Truncation happens before the check, so "abcdefghij" is tested as "abcdefgh".
		nm = (nm.Length <= 8) ? nm : nm.Substring(0, 8);
		nm = (!ValidSingleWordNoSpace(nm)) ? "*NONAME*" : nm;
		
		return nm;
	}

	public static bool ValidPlayerName(string nm)	{	return ValidSingleWordNoSpace(nm);	}
	public static bool ValidGameName(string nm)		{	return ValidSingleWordNoSpace(nm);	}
	
	public static string FilterBadWord(string msg)
	{
		string[] unfiltered = msg.Split(" "[0]);
		string filtered = string.Empty;
		
		foreach (string raw in unfiltered)
		{
			string s = raw.Replace("\n", string.Empty);
		
			string test = s.ToLower();
			// Only words found in badWords are appended, so the result lists the matched bad
			// words.
			if (badWords.ContainsKey(Regex.Replace(test, pregex, string.Empty)))
				filtered += s + " ";
		}
		
		return filtered;
	}
}

[System.Serializable]
public class CompareFileInfo:System.Collections.IComparer
{
    public virtual int Compare(object x, object y)
    {
        FileInfo file1 = null;
        FileInfo file2 = null;
        // x and y are swapped, so sorting puts the newest LastWriteTime first.
        file1 = (System.IO.FileInfo) Boo.Lang.Runtime.RuntimeServices.Coerce(y, typeof(System.IO.FileInfo));
        file2 = (System.IO.FileInfo) Boo.Lang.Runtime.RuntimeServices.Coerce(x, typeof(System.IO.FileInfo));
        return System.DateTime.Compare(file1.LastWriteTime, file2.LastWriteTime);
    }
}
