/*
 * Base for data objects saved as JSON under the persistent data path, optionally compressed;
 * subclasses decide what gets serialized.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace NorlaNex
{
	public class DataContainerBase
	{
		[System.NonSerialized]
		protected TLog myLog;

		[System.NonSerialized]
		private readonly string FileName;

		private readonly bool compression;
		public bool IsDataReady { get; protected set; }

		public DataContainerBase(bool bCompression, string fileName)
		{
			myLog = new TLog(GetType().ToString(), true);
			IsDataReady = false;

			compression = bCompression;
			FileName = fileName;
		}

		public virtual void SaveDataToTextFile() // 파일로 저장
		{
			string filePath = Path.Combine(Application.persistentDataPath, FileName);
			// Serializes the runtime subclass, so its serializable fields are what gets saved.
			string json = JsonUtility.ToJson(this);
			if (compression) 
			{
				// Compressed UTF-8 bytes take the place of the plain JSON text when compression
				// was chosen at construction.
				ZipUtil.CompressBytesToFile(Encoding.UTF8.GetBytes(json), filePath, 1);
			}
			else
			{
				File.WriteAllText(filePath, json);
			}
		}
	}
}
