/*
 * Registry of DebugToFile writers keyed by lower-cased file name; Add returns the key that Get
 * expects, and Terminate closes every writer and empties the registry.
 */
using System.Collections.Generic;
using System.IO;

namespace GalroLio.Log
{
    public class DebugLogFiles
    {
		private static DebugLogFiles _instance = null;
		public static DebugLogFiles Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DebugLogFiles();
				}
				return _instance;
			}
		}

		private DebugLogFiles() { }

		private readonly Dictionary<string, DebugToFile> _debugFiles = new Dictionary<string, DebugToFile>();

		public string Add(string logDirectory, string fileName, string header = null)
		{
			// File names that differ only by case share one writer, and a later Add keeps the
			// first directory and header.
			string key = fileName.ToLower();

			if (!_debugFiles.ContainsKey(key))
			{
				_debugFiles.Add(key, new DebugToFile(Path.Combine(logDirectory, fileName), header));
			}

			return key;
		}

		public DebugToFile Get(string id)
		{
			// An unknown id throws KeyNotFoundException from the dictionary indexer.
			return _debugFiles[id];
		}

		public void Terminate()
		{
			foreach (var dtF in _debugFiles.Values)
			{
				dtF.Close();
			}

			_debugFiles.Clear();
		}
    }
}
