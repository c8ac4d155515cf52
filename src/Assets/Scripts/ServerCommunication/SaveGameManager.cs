/*
 * Keeps every module's save in one dictionary of base64 strings, read from the file only the first
 * time it is needed. Register stores a module's three callbacks under its ID and loads or resets
 * it at once, so a module must register before its data is used. SaveAllData asks each registered
 * module to write itself, replaces its entry and rewrites the whole file; entries read from the
 * file whose module has not registered are kept and written again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DravatroSerialization;
using UnityEngine;

/// <summary>
/// The local save: each registered module's bytes, all in one file of the device's data folder.
/// A module is read back when it registers, or reset when its save is absent or unreadable.
/// </summary>
public class SaveGameManager : Singleton<SaveGameManager>
{
	#region Class and structures
	class Module
	{
		public Action<BinaryReader> m_Load;
		public Action<BinaryWriter> m_Save;
		public Action m_Reset;
	}
	#endregion

	#region Members
	const string SAVE_FILE = "SaveGame.dat";

	private Dictionary<string, Module> m_Modules = new Dictionary<string, Module>();
	private Dictionary<string, string> m_Saves = null;
	#endregion

	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
	}

	private string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE); }
	}

	#region Modules
	public void Register(string i_ID, Action<BinaryReader> i_Load, Action<BinaryWriter> i_Save, Action i_Reset)
	{
		// Registering an ID twice replaces the earlier callbacks.
		m_Modules[i_ID] = new Module { m_Load = i_Load, m_Save = i_Save, m_Reset = i_Reset };

		string l_Save;
		// Reset runs when the ID has no entry or its loader throws, so a loader that throws after
		// reading part of its data is reset afterwards.
		if (!GetSaves().TryGetValue(i_ID, out l_Save) || !Load(i_Load, l_Save))
		{
			i_Reset();
		}
	}

	public void SaveAllData()
	{
		Dictionary<string, string> l_Saves = GetSaves();
		foreach (KeyValuePair<string, Module> l_Module in m_Modules)
		{
			using (MemoryStream l_Stream = new MemoryStream())
			{
				using (BinaryWriter l_Writer = new BinaryWriter(l_Stream))
				{
					l_Module.Value.m_Save(l_Writer);
				}
				// ToArray is read after the writer is disposed, so the bytes it buffered are
				// flushed into the stream.
				l_Saves[l_Module.Key] = Convert.ToBase64String(l_Stream.ToArray());
			}
		}

		using (BinaryWriter l_Writer = new BinaryWriter(File.Create(FilePath)))
		{
			DravatroSerializer<Dictionary<string, string>, string, string>.Write(l_Writer, l_Saves);
		}
	}
	#endregion

	#region File
	private Dictionary<string, string> GetSaves()
	{
		if (m_Saves == null)
		{
			m_Saves = new Dictionary<string, string>();
			try
			{
				using (BinaryReader l_Reader = new BinaryReader(File.OpenRead(FilePath)))
				{
					DravatroSerializer<Dictionary<string, string>, string, string>.Read(l_Reader, ref m_Saves);
				}
			}
			catch (Exception)
			{
				// Any failure, such as there being no file yet, leaves an empty dictionary, and
				// the file is not read again in this session.
				m_Saves = new Dictionary<string, string>();
			}
		}
		return m_Saves;
	}

	private bool Load(Action<BinaryReader> i_Load, string i_Save)
	{
		try
		{
			using (BinaryReader l_Reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(i_Save))))
			{
				i_Load(l_Reader);
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
	#endregion
}
