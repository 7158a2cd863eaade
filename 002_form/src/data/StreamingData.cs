using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace data
{
	/// <summary>
	/// The words that names, codes and messages may not hold, read from banword.txt (one word a
	/// line) in the streaming assets.
	/// </summary>
	public class StreamingData
	{
		private static StreamingData _instance;

		private readonly List<string> _banWords = new List<string>();

		public static StreamingData GetInstance()
		{
			if (_instance == null)
			{
				_instance = new StreamingData();
			}
			return _instance;
		}

		public IEnumerator LoadBanWordData()
		{
			string file = Path.Combine(Application.streamingAssetsPath, "banword.txt");
			_banWords.Clear();
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					string word = line.Trim();
					if (word.Length > 0)
					{
						_banWords.Add(word);
					}
				}
			}
			yield return null;
		}

		public bool CheckIfHaveBanWord(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			foreach (string word in _banWords)
			{
				if (text.IndexOf(word, System.StringComparison.OrdinalIgnoreCase) >= 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
