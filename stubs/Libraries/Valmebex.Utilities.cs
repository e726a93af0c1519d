// Stand-in for the Valmebex.Utilities library's ConfigFile, which no registry serves: settings
// kept as "[section]" and "key=value" lines in Valmebex/Loggers.config under the user's
// application data folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace Valmebex.Utilities
{
	/// <summary>The loggers' settings file</summary>
	public class ConfigFile
	{
		private readonly string m_strPath = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valmebex", "Loggers.config");

		/// <summary>The byte kept under section and key, or bytDefault when there is none</summary>
		public byte GetByte(string strSection, string strKey, byte bytDefault)
		{
			List<string> lines = ReadLines();
			int iLine = FindKey(lines, strSection, strKey);
			byte bytValue;
			if (iLine >= 0 && byte.TryParse(lines[iLine].Substring(strKey.Length + 1), out bytValue))
				return bytValue;
			return bytDefault;
		}

		/// <summary>Keeps the byte under section and key</summary>
		public void SetByte(string strSection, string strKey, byte bytValue)
		{
			List<string> lines = ReadLines();
			string strLine = strKey + "=" + bytValue;
			int iLine = FindKey(lines, strSection, strKey);
			if (iLine >= 0)
			{
				lines[iLine] = strLine;
			}
			else
			{
				int iSection = lines.IndexOf("[" + strSection + "]");
				if (iSection < 0)
				{
					lines.Add("[" + strSection + "]");
					iSection = lines.Count - 1;
				}
				lines.Insert(iSection + 1, strLine);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(m_strPath));
			File.WriteAllLines(m_strPath, lines.ToArray());
		}

		private List<string> ReadLines()
		{
			return File.Exists(m_strPath) ? new List<string>(File.ReadAllLines(m_strPath)) : new List<string>();
		}

		/// <summary>Line of the key within its section, or -1</summary>
		private static int FindKey(List<string> lines, string strSection, string strKey)
		{
			bool blnInSection = false;
			for (int i = 0; i < lines.Count; i++)
			{
				if (lines[i].StartsWith("["))
					blnInSection = lines[i] == "[" + strSection + "]";
				else if (blnInSection && lines[i].StartsWith(strKey + "="))
					return i;
			}
			return -1;
		}
	}
}
