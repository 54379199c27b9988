/*
 * Keeps the file and folder paths that the exclude list does not rule out, matching include and
 * exclude entries as case-insensitive substrings of each path's folder with a trailing backslash.
 */
using RenleNo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace RenleNo.Library
{
	public class BackupFilter
	{
		public static string[] Filter(IEnumerable<string> files, IEnumerable<string> include, string[] exclude)
		{
			List<string> ret = new List<string>();
			foreach (string path in files)
			{
				// A directory is matched by itself and a file by its parent directory.
				string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
				folder = folder.IncludeTrailingBackslash();
				bool matchedExcluded = false;
				var excludeMatch = exclude.Where(f => folder.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0);
				if (excludeMatch.Any())
				{
					var includeMatch = include.Where(f => folder.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0);
					if (includeMatch.Any())
					{
						// The longest matching entry wins: with exclude "C:\Users\" (9 chars) and
						// include "C:\Users\Me\" (12 chars), folder "C:\Users\Me\Docs\" is kept; a
						// tie also keeps the path.
						int matchIncludeLen = includeMatch.Max(f => f.Length);
						int matchExcludeLen = excludeMatch.Max(f => f.Length);
						matchedExcluded = matchExcludeLen > matchIncludeLen;
					}
					else
					{
						matchedExcluded = true;
					}
				}
				if (!matchedExcluded)
				{
					ret.Add(path);
				}
			}
			return ret.ToArray();
		}
	}
}
