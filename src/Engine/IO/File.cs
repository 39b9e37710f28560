using System.Collections.Generic;
using UnityEngine;

namespace IxlaVel.Gaming.Engine.IO
{
	public static class File
	{
		/// <summary>
		/// The lines of the text resource at path (under Resources, without extension); an empty
		/// list when there is none.
		/// </summary>
		public static List<string> ReadRecordsFromResources(string path)
		{
			List<string> records = new List<string>();
			TextAsset asset = Resources.Load<TextAsset>(path);
			if (asset == null)
			{
				return records;
			}
			foreach (string line in asset.text.Split('\n'))
			{
				string record = line.TrimEnd('\r');
				if (record.Length > 0)
				{
					records.Add(record);
				}
			}
			return records;
		}
	}
}
