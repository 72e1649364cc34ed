/*
 * Builds a runnable PowerShell file from a list of ScriptElement objects: Write joins their
 * parameter-substituted text, rewrites log statements and prepends a logging block, wraps
 * everything in a nested PowerShell.exe -Command block and saves it as a .ps1 file. The editor
 * carries the growing text in its Script property, so the steps depend on the order Write calls
 * them in. ScriptArgumentMember separately describes one named, typed script argument.
 */
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{
	public class ScriptArgumentMember
	{
		public String Name { get; set; }
		public Type type { get; set; }
		public String Label { get; set; }
		public String Description { get; set; }
		public ScriptArgumentMember() { }
		public ScriptArgumentMember(string strLabel, Type tType, string strName, string description = "")
		{
			this.Name = strName;
			type = tType;
			this.Label = strLabel;
			this.Description = description;
		}
		public T GetValue<T>()
		{
			return default(T);
		}
	}

	public class ScriptEditor
	{
		public string Script { set; get; }
		public string ScriptDir { set; get; }
		public string FileName { set; get; }
		public string LogDirectory { set; get; }
		public string LogLevel { set; get; }
		public string Logger { set; get; }
		public string PolicyName { set; get; }
		private List<ScriptElement> lScripts = new List<ScriptElement>();
		/// <summary>
		/// The Logger template is read here, but PolicyName, LogDirectory, LogLevel and ScriptDir
		/// are only applied in editLogger, so they may be set any time before Write.
		/// </summary>
		public ScriptEditor(List<ScriptElement> lScriptObjects)
		{
			this.lScripts = lScriptObjects;
			setLogger();
		}

		public string Write()
		{
			try
			{
				ProcessScript();
				addLogging();
				return _writeFile();
			}
			catch (Exception e)
			{
				throw new Exception("Script Editor Write : " + e.Message);
			}
		}

		public void ProcessScript()
		{
			try
			{
				// Elements are joined with newlines, e.g. "A" and "B" give "A", NewLine, "B"; the
				// first element overwrites Script rather than appending to it.
				bool bFirst = true;
				foreach (ScriptElement e in lScripts)
				{
					e.SubstituteParameters();
					if (bFirst)
					{
						Script = e.Script;
						bFirst = false;
					}
					else
					{
						Script = Script + System.Environment.NewLine + e.Script;
					}
				}
			}
			catch (Exception e)
			{
				throw new Exception("Script Editor Write : " + e.Message);
			}
		}

		string _writeFile()
		{
			if (String.IsNullOrEmpty(ScriptDir))
			{
				ScriptDir = @"c:\autoscript";
			}
			try
			{
				if (!System.IO.Directory.Exists(ScriptDir)) System.IO.Directory.CreateDirectory(ScriptDir);
				// The sanitised name is stored back in FileName so the returned value matches the
				// file actually written.
				FileName = StringUtils.ValidFileName(FileName);
				// The file is written under ScriptDir. FileName gets
				// ".ps1" added and is returned without the folder or extension.
				System.IO.File.WriteAllText(System.IO.Path.Combine(ScriptDir, FileName + ".ps1"), Script);
			}
			catch (System.IO.IOException e)
			{
				throw e;
			}
			return FileName;
		}

		void addLogging()
		{
			// Must run after ProcessScript, since it rewrites log statements inside the joined
			// Script and replaces Logger with the filled-in logging block.
			editLogger();
			Script = Script.Insert(0, Logger);
			string strTmp = @"$ErrorActionPreference = 'Stop';" + @"C:\Windows\Sysnative\WindowsPowerShell\v1.0\PowerShell.exe -NonInteractive -Command {";
			// Inserting the preamble at position 0 after Logger leaves the order: preamble,
			// Logger, edited script, then the closing brace added next.
			Script = Script.Insert(0, strTmp);
			Script = Script.Insert(Script.Length, @"}");
		}

		void setLogger()
		{
			Logger = ScriptReader.getScript("Logger");
		}

		void editLogger()
		{
			LogObject lObject = new LogObject(PolicyName, Logger, LogDirectory, LogLevel, ScriptDir);
			lObject.SubstituteParameters();
			Logger = lObject.LogScript;
			lObject.Script = Script;
			lObject.SubstituteLogStatements();
			Script = lObject.Script;
		}
	}
}
