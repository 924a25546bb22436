using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using System.Xml.Serialization;
using System.Xml.XPath;
using GerberLanlerix;
using System.Windows.Forms;

namespace IniFiles
{
	/// <summary>
	/// Manages an ini file
	/// </summary>
	public class IniFile
	{
		#region Variables

		/// <summary>
		/// Path passed straight to the kernel32 profile calls and to FileStream; it is not
		/// normalised here.
		/// </summary>
		private string iniFilePath; //File path/name of the ini file to manage
        
		#endregion //Variables

		#region API_function

		//Next 2 do the work of the kernel32 private-profile calls in managed code
		private static long WritePrivateProfileString(string section, string key, string val, string filePath)
		{
			try
			{
				List<string> lines = ReadProfileLines(filePath);
				int sectionLine, sectionEnd;
				int keyLine = FindProfileKey(lines, section, key, out sectionLine, out sectionEnd);
				if (keyLine >= 0)
				{
					lines[keyLine] = key + "=" + val;
				}
				else if (sectionLine >= 0)
				{
					lines.Insert(sectionEnd, key + "=" + val);
				}
				else
				{
					lines.Add("[" + section + "]");
					lines.Add(key + "=" + val);
				}
				File.WriteAllLines(filePath, lines.ToArray(), Encoding.Default);
				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		private static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath)
		{
			string value = (def ?? "").TrimEnd();
			try
			{
				List<string> lines = ReadProfileLines(filePath);
				int sectionLine, sectionEnd;
				int keyLine = FindProfileKey(lines, section, key, out sectionLine, out sectionEnd);
				if (keyLine >= 0)
				{
					value = lines[keyLine].Substring(lines[keyLine].IndexOf('=') + 1).Trim();
					// A value in matching quotes is returned without them.
					if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
					{
						value = value.Substring(1, value.Length - 2);
					}
				}
			}
			catch (Exception)
			{
			}
			if (value.Length > size - 1)
			{
				value = value.Substring(0, size - 1);
			}
			retVal.Append(value);
			return value.Length;
		}

		/// <summary>
		/// The file's lines, none when it does not exist yet.
		/// </summary>
		private static List<string> ReadProfileLines(string filePath)
		{
			return File.Exists(filePath) ? new List<string>(File.ReadAllLines(filePath, Encoding.Default)) : new List<string>();
		}

		/// <summary>
		/// Line of the key in the section, or -1; names match without regard to case. sectionLine is the
		/// section's header line (-1 if absent) and sectionEnd the line after its last entry.
		/// </summary>
		private static int FindProfileKey(List<string> lines, string section, string key, out int sectionLine, out int sectionEnd)
		{
			sectionLine = -1;
			sectionEnd = lines.Count;
			for (int i = 0; i < lines.Count; i++)
			{
				string line = lines[i].Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					if (sectionLine >= 0)
					{
						sectionEnd = i;
						break;
					}
					if (string.Compare(line.Substring(1, line.Length - 2).Trim(), section, true) == 0)
					{
						sectionLine = i;
					}
				}
				else if (sectionLine >= 0 && !line.StartsWith(";") && line.IndexOf('=') > 0)
				{
					if (string.Compare(line.Substring(0, line.IndexOf('=')).Trim(), key, true) == 0)
					{
						return i;
					}
				}
			}
			return -1;
		}
	
		#endregion //API_functions

		#region Methods
		//Constructor
		public IniFile(string strInfoFileName)
		{
			iniFilePath = strInfoFileName;
		}

		/// <summary>
		/// Deletes an .ini file entry in a given section
		/// </summary>
		public void DeleteKey(string strSection, string strKey)
		{
            // OpenOrCreate means a missing file is created empty rather than throwing.
            FileStream InfoFile = new FileStream(iniFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamReader InfoFileSR = new StreamReader(InfoFile, Encoding.Default);

            StringCollection strStrings = new StringCollection();
            bool blFoundSection = false;

            string td;
            // Reads every line into memory, then rewrites the whole file, so the file is briefly
            // missing between delete and create.
            while((td = InfoFileSR.ReadLine()) != null)
            {
                // Section match is exact after trimming the line, so "[Name]" must match in case
                // and spacing.
                if (td.Trim() == "[" + strSection + "]")
                {
                    blFoundSection = true;
                }
                else if (td.Trim().StartsWith("["))
                {
                    blFoundSection = false;
                }
                

                // Only the first matching key after the section header is dropped; the flag is
                // cleared so later lines are kept. The flag is also cleared by any other section
                // header, so keys in later sections are kept.
                if (blFoundSection && td.Trim().StartsWith(strKey + "="))
                {
                    blFoundSection = false;
                }
                else
                {
                    strStrings.Add(td);
                }
            }
            InfoFileSR.Close();
            InfoFile.Close();

            //Delete it all
            if (File.Exists(iniFilePath))
            {
                File.Delete(iniFilePath);
            }

            //Start over with list entries that remain
            InfoFile = new FileStream(iniFilePath, FileMode.Create);
            // Written back in the system default code page, the same encoding used for reading.
            StreamWriter InfoFileSW = new StreamWriter(InfoFile, Encoding.Default);
            foreach (string td2 in strStrings)
            {
                InfoFileSW.WriteLine(td2.ToString());
            }
            InfoFileSW.Close();
            InfoFile.Close();
		}

		/// <summary>
		/// Deletes an entire section
		/// </summary>
		public void DeleteSection(string strSection)
		{
            // Same read, delete and rewrite approach as DeleteKey.
            FileStream InfoFile = new FileStream(iniFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamReader InfoFileSR = new StreamReader(InfoFile, Encoding.Default);

            StringCollection strStrings = new StringCollection();
            bool blFoundSection = false;

            string td;
            while((td = InfoFileSR.ReadLine()) != null)
            {
                // The header line itself is skipped and starts dropping lines.
                if (td.Trim() == "[" + strSection + "]")
                {
                    blFoundSection = true;
                }
                else if (!blFoundSection || td.Trim().StartsWith("["))
                {
                    // Lines are dropped until the next line starting with "[", which ends the
                    // section and is kept.
                    blFoundSection = false;
                    strStrings.Add(td);
                }
            }
            InfoFileSR.Close();
            InfoFile.Close();

            //Delete it all
            if (File.Exists(iniFilePath))
            {
                File.Delete(iniFilePath);
            }

            //Start over with list entries that remain
            InfoFile = new FileStream(iniFilePath, FileMode.Create);
            StreamWriter InfoFileSW = new StreamWriter(InfoFile, Encoding.Default);
            foreach (string td2 in strStrings)
            {
                InfoFileSW.WriteLine(td2.ToString());
            }
            InfoFileSW.Close();
            InfoFile.Close();
		}

		/// <summary>
		/// Write value at specific key-> in specific section
		/// </summary>
		protected void WriteString(string strSection, string strKey, string strValue)
		{
			// WritePrivateProfileString creates the section and key when they do not exist.
			WritePrivateProfileString(strSection, strKey, strValue, iniFilePath);
		}
				

		/// <summary>
		/// Get value at specific key in specific section
		/// </summary>
		protected string ReadString(string strSection, string strKey, string strDefault)
		{
			// Values longer than the 2000-character buffer are cut short.
			StringBuilder myBuffer = new StringBuilder(2000);
			GetPrivateProfileString(strSection, strKey, strDefault, myBuffer, 2000, iniFilePath);
			return myBuffer.ToString();
		}
        
		/// <summary>
		/// Get value at specific key in specific section...but default to empty string
		/// </summary>
		protected string ReadString(string strSection, string strKey)
		{
			return ReadString(strSection, strKey, "");
		}
       
		/// <summary>
		/// Write an int value 
		/// </summary>
		protected void WriteInt(string strSection, string strKey, int iValue)
		{
			this.WriteString(strSection, strKey, iValue.ToString());
		}

		/// <summary>
		/// Read an int value 
		/// </summary>
		protected int ReadInt(string strSection, string strKey, int intDefault)
		{
			// Int32.Parse throws FormatException when the stored value is not an integer.
			return Int32.Parse(ReadString(strSection, strKey, intDefault.ToString()));
		}

		/// <summary>
		/// Write a bool value
		/// </summary>
		protected void WriteBool(string strSection, string strKey, bool blValue)
		{
			// Stored text differs in case ("TRUE" or "False"); ReadBool compares after ToLower, so
			// both read back correctly.
			WriteString(strSection, strKey, (blValue) ? "TRUE" : "False");
		}
        
		/// <summary>
		/// Read a bool value
		/// </summary>
		protected bool ReadBool(string strSection, string strKey, bool blDefault)
		{
			string strValue = ReadString(strSection, strKey, blDefault.ToString());
			// Accepts true, false, 1 or 0 in any case; any other text gives blDefault.
			switch(strValue.ToLower())
			{
				case "true" : 
					return true;
				case "1" : 
					return true;
				case "false" : 
					return false;
				case "0" : 
					return false;
				default :
					return blDefault;
			}
		}
		#endregion //Methods
	}
}
