using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

namespace Obvobex
{
	/// <summary>
	/// Binary save.
	/// </summary>
	public class BinarySave
	{
		public BinarySave ()
		{
		}

		//destination folder name for the save game files
		static string folderName = string.Empty;

		/// <summary>
		/// Save a filename
		/// CAUTION : if file already exists , it will be erased !
		/// </summary>
		/// <param name='obj'>
		/// Object.
		/// </param>
		/// <param name='fileName'>
		/// File name.
		/// </param>
		public static void Save ( object obj, string fileName, string fileExtansion )
		{
			// The path is the plain concatenation folderName + fileName + fileExtansion, so the
			// extension needs its own dot. For example, "slot1" and ".dat" give
			// "<folder>slot1.dat". With folderName still empty, the path is relative to the
			// working directory. FileMode.Create truncates an existing file.
			FileStream fs = new FileStream ( folderName + fileName + fileExtansion, FileMode.Create );
			BinaryFormatter formatter = new BinaryFormatter ();
			try {
				formatter.Serialize ( fs, obj );
			} catch ( System.Runtime.Serialization.SerializationException e ) {
				Debug.Log ( "Failed to serialize. Reason: " + e.Message );
				// Logs and rethrows. The finally block closes the stream on both paths.
				throw;
			} finally {
				fs.Close ();
			}
		}

		/// <summary>
		/// Load the specified fileName.
		/// </summary>
		/// <param name='fileName'>
		/// File name.
		/// </param>
		public static object Load ( string fileName, string fileExtansion )
		{
			// A missing file returns null. A failed deserialization also returns null after
			// logging, so a caller cannot tell the two apart.
			if ( !File.Exists ( folderName + fileName + fileExtansion ) )
				return null;
				
			FileStream fs = new FileStream ( folderName + fileName + fileExtansion, FileMode.Open, FileAccess.Read, FileShare.Read );
			object obj = null;
			try {
				BinaryFormatter formatter = new BinaryFormatter ();
				obj = formatter.Deserialize ( fs );
			} catch ( System.Exception e ) {
				Debug.Log ( "Failed to deserialize. Reason: " + e.Message );
			} finally {
				fs.Close ();
			}
			return obj;
		}

		/// <summary>
		/// Creates the folder and saves all savegames on it, you need to call
		/// this function or saves won't work
		/// </summary>
		/// <param name='folder'>
		/// Folder.
		/// </param>
		public static void CreateFolder ( string folder )
		{
			// folderName always ends with a separator so file names can be appended directly. For
			// example, "Saves" gives dataPath + "/Saves/".
			string path = Application.dataPath + System.IO.Path.DirectorySeparatorChar + folder;
			if ( !Directory.Exists ( path ) ) {
				Directory.CreateDirectory ( path );
			}
			folderName = path + System.IO.Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// Sets the current folder to a subfolder of application data path
		/// </summary>
		/// <param name='folder'>
		/// Folder.
		/// </param>
		public static void SetCurrentFolder ( string folder )
		{
			// Does not create the directory. Save then throws DirectoryNotFoundException if the
			// directory is missing.
			string path = Application.dataPath + System.IO.Path.DirectorySeparatorChar + folder;
			folderName = path + System.IO.Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// creates the folder with the full path
		/// </summary>
		/// <param name='fullPath'>
		/// Full path.
		/// </param>
		public static void CreateFolderWithFullPath ( string fullPath )
		{
			if ( !Directory.Exists ( fullPath ) ) {
				Directory.CreateDirectory ( fullPath );
			}
			folderName = fullPath + System.IO.Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// deletes the folder and all files and subfolders below ,
		/// should be called with the folder full path , to avoid
		/// destroying your Unity Application data path
		/// </summary>
		/// <param name='fullPath'>
		/// Full path.
		/// </param>
		/// <param name='includeSubfolders'>
		/// Include subfolders.
		/// </param>
		public static void DeleteFolderWithFullPath ( string fullPath, bool includeSubfolders )
		{
			if ( Directory.Exists ( fullPath ) ) {
				// With includeSubfolders false, Directory.Delete throws IOException when the
				// directory is not empty.
				Directory.Delete ( fullPath, includeSubfolders );
			}
		}

		/// <summary>
		/// Gets the current folder to which saves are written to
		/// </summary>
		/// <returns>
		/// The current folder.
		/// </returns>
		public static string GetCurrentFolder ()
		{
			return folderName;
		}

	}
}
