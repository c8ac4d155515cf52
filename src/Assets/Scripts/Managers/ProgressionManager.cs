/*
 * Tracks campaign progress: stars per level in a 60-slot array, sea animals with energy,
 * experience and level, gates built from level progression data, unlocked custom decor IDs, and
 * running show and visitor averages. Start registers LoadGame, SaveGame and ResetData with
 * SaveServerManager. ResetData rebuilds the default six-animal roster and the gates. LoadGame
 * restores fields in SaveGame's order and credits energy for the time since the saved timestamp.
 * Update refills energy of unlocked animals over m_ReplenishHours. The static current level, theme
 * and animal are shared by every instance and drive NextLevelAvailable, NextLevelGateUnlock and
 * SetNextLevel.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class ProgressionManager : Singleton<ProgressionManager> 
{
	#region Gates
	/// <summary>
	/// Number of scores folded into m_ShowAverage. AddCustomShowScore increments it before
	/// dividing, so the divisor is never zero.
	/// </summary>
	private int m_NumberOfShowCompleted = 0;

	private int m_ShowAverage = 0;
	
	private int m_NumberOfVisitors = 0;

    private List<string> m_CustomDecorUnlocked = new List<string>();

	private int m_VisitorAverage = 0;

	/// <summary>
	/// After ValidListGates there is one gate per level whose progression data has a gate type
	/// other than None.
	/// </summary>
	private List< Gate > m_Gates = new List< Gate >();

	[HideInInspector]
	public int m_LevelDoneSince = 0;

	private Gate m_CurrentGate = null;

	/// <summary>
	/// Only m_Level, m_ConditionDone and m_Unlocked are serialized, so m_Visitor is 0 after a load.
	/// </summary>
	[Serializable]
	public class Gate : DravatroSerialization.IDravatroSerializable
	{
		public int m_Level = 0;
		public bool m_ConditionDone = false;
		public bool m_Unlocked = false;
		public int m_Visitor = 0;

		public Gate()
		{

		}
		//----------------------------
		public void ResetData ()
		{
			// Level is kept, so a reset gate stays attached to the same level.
			m_ConditionDone = false;
			m_Unlocked = false;
		}

		//----------------------------
		public DravatroSerialization.IDravatroSerializable ReadBinary(BinaryReader aInput)
		{
			// Must read in the same order that WriteBinary writes.
			DravatroSerialization.DravatroSerializer<int>.Read( aInput, ref m_Level );
			DravatroSerialization.DravatroSerializer<bool>.Read( aInput, ref m_ConditionDone );
			DravatroSerialization.DravatroSerializer<bool>.Read( aInput, ref m_Unlocked );
			return this;
		}
		//----------------------------
		public void WriteBinary(BinaryWriter aOutput)
		{
			DravatroSerialization.DravatroSerializer<int>.Write( aOutput, m_Level );
			DravatroSerialization.DravatroSerializer<bool>.Write( aOutput, m_ConditionDone );
			DravatroSerialization.DravatroSerializer<bool>.Write( aOutput, m_Unlocked );
		}
	}
	#endregion

	#region Levels
	/// <summary>
	/// Star count per level index 0 to 59, where 0 means the level has no stars yet.
	/// </summary>
	private int[] m_Levels = new int[60];
	public int m_BaseExpLevel = 10;
	
    /// <summary>
    /// Cumulative XP thresholds. Reaching entry i gives level i + 2, so the nine entries allow
    /// levels 1 to 10. For example, 1250 XP passes 200, 600 and 1200, which is level 4.
    /// </summary>
    public static float[] mExperienceChart = new float[] { 200, 600, 1200, 2000, 3000, 4200, 5600, 7200, 9000 };

	[Serializable]
	public class SeaAnimal : DravatroSerialization.IDravatroSerializable
	{
		public AnimalType m_AnimalType;
		public float m_Energy = 1.0f;
		public int m_Level = 1;
		public int m_Exp = 0;
		public int mLastLevel_xp;
		public int mNextLevel_xp;
		public bool m_Unlock;
        	public int mCurrent_XP_Progression;
		public bool m_BuildingPool;
		//----------------------------
		SeaAnimalData m_Data;
		public SeaAnimalData Data
		{
			get
			{
				// The asset is loaded once from Animals/<type>/<type>, gets the current level and
				// reports achievements. The inner Data call returns the just-loaded asset because
				// m_Data is already set.
				if ( m_Data == null )
				{
					m_Data = Resources.Load<SeaAnimalData>( "Animals/" + m_AnimalType.ToString () + "/" + m_AnimalType.ToString () );
					this.Data.SetCurrentLevel( m_Level );
					ReportProgression();
				}
				return m_Data;
			}
		}

		//----------------------------
		public SeaAnimal(){
		}
		
		public SeaAnimal( AnimalType i_Type, bool i_Unlock )
		{
			m_AnimalType = i_Type;
			m_Unlock = i_Unlock;
		}

		/// <summary>
		/// Type and m_BuildingPool are left as they are.
		/// </summary>
		public void ResetData()
		{
			m_Energy = 1;
			m_Level = 1;
			m_Exp = 0;
			m_Unlock = false;
		}

		public DravatroSerialization.IDravatroSerializable ReadBinary(BinaryReader aInput)
		{
			int typeID = 0;
			DravatroSerialization.DravatroSerializer<int>.Read( aInput, ref typeID );
			m_AnimalType = (AnimalType)typeID;
			DravatroSerialization.DravatroSerializer<float>.Read( aInput, ref m_Energy );
			DravatroSerialization.DravatroSerializer<int>.Read( aInput, ref m_Level );
			DravatroSerialization.DravatroSerializer<int>.Read( aInput, ref m_Exp );
			DravatroSerialization.DravatroSerializer<bool>.Read( aInput, ref m_Unlock );

			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			DravatroSerialization.DravatroSerializer<int>.Write( aOutput, (int)m_AnimalType );
			DravatroSerialization.DravatroSerializer<float>.Write( aOutput, m_Energy );
			DravatroSerialization.DravatroSerializer<int>.Write( aOutput, m_Level );
			DravatroSerialization.DravatroSerializer<int>.Write( aOutput, m_Exp );
			DravatroSerialization.DravatroSerializer<bool>.Write( aOutput, m_Unlock );
		}

		//----------------------------
		public void GainExp( int _exp, bool _report = true )
		{
			// During the tutorial, gained XP is dropped entirely.
			if ( !Singleton<TutorialManager>.Instance.InTutorial() )
			{
				m_Exp += _exp;
				// Level is recomputed from total XP against the whole chart rather than raised
				// step by step.
				m_Level = 1;
	
				for ( int ui = 0; mExperienceChart.Length > ui; ui++ )
				{
					if ( m_Exp >= mExperienceChart[ui] )
					{
						++m_Level;
                        // The level-up event fires only for thresholds this gain crossed. With 550
                        // XP plus 100, the loop passes 200 (already held) and then 600, where 550
                        // < 600, so level 3 is tracked.
                        if ( m_Exp - _exp < mExperienceChart[ui] )
                            SpilGames.Unity.Spil.Instance.TrackLevelUpEvent( m_Level.ToString(), Data.name );
					}
				}
	
				// Reading Data here loads the animal's asset if it has not been loaded yet.
				Data.SetCurrentLevel( m_Level );

				ReportProgression();
			}
		}

		//----------------------------
		public void CheatLevel(int i_Level)
		{
			// Levels up to 9 get the XP of the threshold below them, for example level 4 gets
			// chart[2] = 1200 and level 1 gets 0. Level 10 gets the last entry, 9000. Anything
			// above 10 is ignored.
			if( i_Level <= mExperienceChart.Length )
			{
				m_Exp = i_Level > 1 ? (int)mExperienceChart[i_Level-2] : 0;
				m_Level = i_Level;
				// The level is pushed only to an already-loaded asset, so cheating does not
				// trigger a resource load.
				if ( m_Data != null )
				{
					m_Data.SetCurrentLevel( m_Level );
				}
				ReportProgression();
			}
			else if( i_Level == mExperienceChart.Length +1 )
			{
				// The top level gets the XP of the final threshold.
				m_Exp = (int)mExperienceChart[mExperienceChart.Length-1];
				m_Level = i_Level;

				if ( m_Data != null )
				{
					m_Data.SetCurrentLevel( m_Level );

				}
				
				ReportProgression();
			}
		}
		//----------------------------
		public float LevelProgression()
		{
			// Returns the fraction of the way from the last passed threshold to the next one. With
			// 1500 XP the last is 1200 and the next is 2000, giving 300 / 800 = 0.375. Below 200
			// XP the last threshold is 0.
			float progression = 0f;
			float lastLevel_XpRequirement = 0;
			float nextLevel_XpRequirement = 0;
			
			for ( int ui = 0; mExperienceChart.Length > ui; ui++ )
			{
				if ( m_Exp >= mExperienceChart[ui] )
				{
					lastLevel_XpRequirement = mExperienceChart[ui];
				}else{
					nextLevel_XpRequirement = mExperienceChart[ui];
					break;
				}
			}

			// next stays 0 only when every threshold has been passed, which is full progress at
			// the top level.
			if(nextLevel_XpRequirement == 0)
			{
				progression = 1;
			}
			else
			{
				progression = (m_Exp - lastLevel_XpRequirement ) / ( nextLevel_XpRequirement - lastLevel_XpRequirement);
			}
			return progression;
		}

		//----------------------------
		private void ReportProgression()
		{
			// Only Dolphin, Orca and Shark have level achievements; other types report nothing.
			switch (m_AnimalType)
			{
				case AnimalType.Dolphin:
					Singleton<AchievementManager>.Instance.SetAchievement(AchievementManager.AchievementType.ReachLevel_Dolphin, m_Level);
					break;
				case AnimalType.OrcaWhale:
					Singleton<AchievementManager>.Instance.SetAchievement(AchievementManager.AchievementType.ReachLevel_Orca, m_Level);
					break;
				case AnimalType.Shark:
					Singleton<AchievementManager>.Instance.SetAchievement(AchievementManager.AchievementType.ReachLevel_Shark, m_Level);
					break;
				default:
					break;
			}
		}
	}
	
	public List<SeaAnimal> SeaAnimals
	{
		get{ return m_SeaAnimals; }
	}
	
	private List< SeaAnimal > m_SeaAnimals = new List< SeaAnimal >();
	
	/// <summary>
	/// Keeps the best star count and returns true only when it improved. i_Level must be 0 to 59.
	/// </summary>
	public bool SaveStarsForLevel(int i_Level, int i_Stars)
	{
		if( m_Levels[i_Level] < i_Stars )
		{
			m_Levels[i_Level] = i_Stars;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Counts the leading run of levels with stars and stops at the first zero, so [3, 2, 0, 1]
	/// gives 2.
	/// </summary>
	public int GetCurrentLevel()
	{
		int currentLevel = 0;
		foreach( int curStar in m_Levels)
		{
			if(curStar > 0)
			{
				currentLevel++;
			}else{
				break;
			}
		}
		return currentLevel;
	}

	/// <summary>
	/// These statics hold one shared selection for every instance and are not saved.
	/// </summary>
	public static AnimalType m_LastAnimal = AnimalType.Dolphin;
	public static AnimalType m_CurrentAnimalType = AnimalType.Dolphin;
	public static TheatreTheme m_CurrentTheme = TheatreTheme.Tropical;
	public static int m_CurrentLevel = 0;
	/// <summary>
	/// Seconds between the saved timestamp and load time, set by LoadGame.
	/// </summary>
	private float m_TimeAfterLastRun = 0.0f;
	#endregion

	public void AddCustomShowScore( int score )
	{
		m_NumberOfShowCompleted++;
		// Incremental mean in integer arithmetic, so each division truncates. For example, average
		// 7 with a new score of 8 on the second show gives 7 + 1 / 2 = 7.
		m_ShowAverage = (m_ShowAverage + (score - m_ShowAverage) / m_NumberOfShowCompleted);
	}
	public void AddVisitorAverageScore( int score )
	{
		m_NumberOfVisitors++;
		// Same truncating running mean, applied to visitor scores.
		m_VisitorAverage = (m_VisitorAverage + (score - m_VisitorAverage) / m_NumberOfVisitors);
	}

	public int GetLeaderboardRanking()
	{
		return 0;
	}

	public override void Awake()
	{
		base.Awake ();
	}
	
	void Start () 
	{
		// LoadGame, SaveGame and ResetData are handed to SaveServerManager under this class's type
		// name.
		Singleton<SaveServerManager>.Instance.Register ( GetType().ToString(),
			new Action<BinaryReader>(LoadGame),
			new Action<BinaryWriter>(SaveGame),
			new Action(ResetData),
			SaveServerManager.SwitchReaction.KeepsSave);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	//----------------------------
	public void Update()
	{
		// Only unlocked animals below full energy refill, and every one is clamped at 1.
		for ( int ui = 0; ui < m_SeaAnimals.Count; ++ui )
		{
			if ( m_SeaAnimals[ui].m_Unlock && m_SeaAnimals[ui].m_Energy < 1.0f )
			{
				// A full refill from 0 takes m_ReplenishHours * 3600 seconds. With 4 hours that is
				// 14,400 s, so one second adds about 0.00007.
				m_SeaAnimals[ui].m_Energy += Time.deltaTime / ( Singleton<GameplayValues>.Instance.m_ReplenishHours * 3600 );
				if ( m_SeaAnimals[ui].m_Energy > 1.0f )
				{
					m_SeaAnimals[ui].m_Energy = 1.0f;
				}
			}
		}
	}

	//----------------------------
	public void GiveOfflineEnergy( float i_SecondSinceLastStartup )
	{
		for ( int ui = 0; ui < m_SeaAnimals.Count; ++ui )
		{
			if ( m_SeaAnimals[ui].m_Unlock && m_SeaAnimals[ui].m_Energy < 1.0f )
			{
				// Uses the same rate as Update, applied to the seconds spent away in one step.
				m_SeaAnimals[ui].m_Energy += i_SecondSinceLastStartup / ( Singleton<GameplayValues>.Instance.m_ReplenishHours * 3600 );
				if ( m_SeaAnimals[ui].m_Energy > 1.0f )
				{
					m_SeaAnimals[ui].m_Energy = 1.0f;
				}
			}
		}
	}

	//----------------------------
	public bool AnimalNoEnergy()
	{
		// True if any unlocked animal holds less energy than one standard loss. Locked animals
		// never count.
		bool result = false;
		for ( int ui = 0; ui < m_SeaAnimals.Count; ++ui )
		{
			if ( m_SeaAnimals[ui].m_Unlock && m_SeaAnimals[ui].m_Energy < Singleton<GameplayValues>.Instance.m_EnergyLost_Standard)
			{
				result = true;
			}
		}

		return result;
	}

	//----------------------------
	public Gate CurrentGate
	{
		get
		{
			return m_CurrentGate;
		}

		set
		{
			m_CurrentGate = value;
		}
	}

	//----------------------------
	public bool CustomDecorUnlocked( string i_ID )
	{
		return m_CustomDecorUnlocked.Contains( i_ID );
	}

	//----------------------------
	public void AddCustomDecor( string i_ID )
	{
		if ( !m_CustomDecorUnlocked.Contains( i_ID ) )
		{
			m_CustomDecorUnlocked.Add( i_ID );
		}
	}

	//----------------------------
	public void ModifySeaAnimalEnergy( AnimalType i_Type, float i_Delta )
	{
		// Drains always apply. Gains apply only after the Nurturing tutorial is completed, or
		// while the tutorial is in the Nurturing state. The result is clamped to 0 to 1.
		if ( i_Delta < 0.0f || Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialState.Nurturing) || 
						( Singleton<TutorialManager>.Instance.InTutorial() && Singleton<TutorialManager>.Instance.m_CurrentState == TutorialState.Nurturing) )
		{
			SeaAnimal seaAnimal = GetSeaAnimal( i_Type );

			seaAnimal.m_Energy += i_Delta;
			seaAnimal.m_Energy = Mathf.Clamp01( seaAnimal.m_Energy );
		}
	}

	//----------------------------
	public SeaAnimal GetSeaAnimal( AnimalType i_Type )
	{
		// Returns the first animal of the given type. An unknown type is created and appended, so
		// the result is never null.
		for( int ui = 0; ui < m_SeaAnimals.Count; ++ui )
		{
			if ( m_SeaAnimals[ui].m_AnimalType == i_Type )
			{
				return m_SeaAnimals[ui];
			}
		}

		// A default-constructed animal starts locked, with energy 1, level 1 and 0 XP.
		SeaAnimal seaAnimal = new SeaAnimal();
		seaAnimal.m_AnimalType = i_Type;
		m_SeaAnimals.Add( seaAnimal );
		return seaAnimal;
	}

	//----------------------------
	public void UnlockSeaAnimal( AnimalType i_Type )
	{
		// Both calls return the same instance, because the first one creates the animal if it is
		// missing.
		GetSeaAnimal( i_Type ).m_Unlock = true;
		GetSeaAnimal ( i_Type ).m_BuildingPool = false;
	}

	//----------------------------
	public int GetAnimalCountUnlock()
	{
        int animalCountUnlock = 0;
		foreach(ProgressionManager.SeaAnimal animal in m_SeaAnimals )
		{
			if( animal.m_Unlock )
			{
				animalCountUnlock++;
			}
		}
		return animalCountUnlock;
	}

	//---------------
	public Gate GetGateLevel( int i_Level )
	{
		// Returns the first gate for the level, or null when none exists.
		foreach ( Gate gate in m_Gates )
		{
			if ( gate.m_Level == i_Level )
			{
				return gate;
			}
		}

		return null;
	}	
	//------------
	public bool GateLocked( int i_Level )
	{
		// Returns the gate's m_ConditionDone flag. Callers must pass a level that has a gate,
		// because GetGateLevel returns null otherwise.
		return GetGateLevel(i_Level).m_ConditionDone ;
	}

	//----------------------------
	private void ValidListGates()
	{
		// Walks every level in the progression data. It removes gates from levels typed None and
		// adds a reset gate to other levels that lack one. Gates at levels beyond the data count
		// are left alone.
		int count = Singleton<DataManager>.Instance.LevelProgressionDatas.GetCount();
		for ( int ui = 0; ui < count; ++ui )
		{
				LevelProgressionDatas.Data curLevelData = Singleton<DataManager>.Instance.LevelProgressionDatas.GetLevelData( ui );
				Gate newGate = GetGateLevel (ui);
				// The removal goes through a fresh lookup, and Remove drops only the first
				// matching gate.
				if ( curLevelData.DataGateType == LevelProgressionDatas.GateType.None )
				{
					if(newGate != null)
						m_Gates.Remove( GetGateLevel(ui) );
				}
				else if ( curLevelData.DataGateType != LevelProgressionDatas.GateType.None )
				{
					if ( GetGateLevel( ui ) == null )
					{
						Gate newGates = new Gate();
						newGates.m_Level = ui;
						newGates.ResetData();
						
						m_Gates.Add( newGates );
					}
				}

		}
	}
	
	//----------------------------
	public void CheckGatesStates()
	{
		// The gate list is synced with level data before any gate is checked.
		ValidListGates();

		for (int ui = 0; ui < m_Gates.Count; ++ui )
		{
			// Gates already marked done are skipped. Any other gate whose level has a type other
			// than None is marked done.
			if ( !m_Gates[ui].m_ConditionDone )
			{
				LevelProgressionDatas.Data curLevelData = Singleton<DataManager>.Instance.LevelProgressionDatas.GetLevelData( m_Gates[ui].m_Level );
				if ( curLevelData.DataGateType != LevelProgressionDatas.GateType.None )
				{
					m_Gates[ui].m_ConditionDone = true;
				}
			}
		}
	}

	//----------------------------
	public bool NextLevelAvailable()
	{
		// True while the shared current level is below the last index, 59.
		if ( m_CurrentLevel < m_Levels.Length - 1 )
		{
			return true;
		}

		return false;
	}

	//----------------------------
	public bool NextLevelGateUnlock()
	{
		if ( m_CurrentLevel < m_Levels.Length - 1 )
		{
			// A next level with no gate counts as open, as does one whose gate is unlocked.
			if ( GetGateLevel( m_CurrentLevel + 1 ) == null || GetGateLevel( m_CurrentLevel + 1 ).m_Unlocked == true )
			{
				return true;
			}
		}

		return false;
	}

	//----------------------------
	public void SetNextLevel()
	{
		// Moving past level 59 wraps to level 0 and advances the theme to the next enum value.
		++m_CurrentLevel;
		if ( m_CurrentLevel > m_Levels.Length -1 )
		{
			m_CurrentTheme = (TheatreTheme)((int) m_CurrentTheme + 1);
			m_CurrentLevel = 0;
		}
	}

	//----------------------------
	public int GetStarsForLevel(int i_Level)
	{
		return m_Levels[i_Level];
	}

	//----------------------------
	public void ResetData()
	{
		// The default roster below has six animals, with only the Dolphin unlocked.
		m_Levels = new int[60];
        for (int i = 0; i < 60; ++i)
		{
			m_Levels[i] = 0;
		}
		// The animal list is replaced rather than cleared, so an earlier reference to SeaAnimals
		// keeps the old list.
		m_SeaAnimals = new List<SeaAnimal>();
		m_SeaAnimals.Add( new SeaAnimal( AnimalType.Dolphin, true ) );
		m_SeaAnimals.Add( new SeaAnimal( AnimalType.OrcaWhale, false ) );
		m_SeaAnimals.Add( new SeaAnimal( AnimalType.Shark, false ) );
        m_SeaAnimals.Add(new SeaAnimal(AnimalType.Mermaid, false));
        m_SeaAnimals.Add(new SeaAnimal(AnimalType.Mermaid2, false));
        m_SeaAnimals.Add(new SeaAnimal(AnimalType.Unicorn, false));

		// Gates are cleared here and rebuilt from level data by CheckGatesStates.
		m_Gates.Clear();
		m_LevelDoneSince = 0;
        m_CustomDecorUnlocked = new List<string>();
		m_CurrentGate = null;
		CheckGatesStates();
	}

	//----------------------------
	public void SaveGame( BinaryWriter ao_OutputStream)
	{
		// Write order: stars, show average and count, visitor average and count, animals, decor,
		// gates, timestamp, m_LevelDoneSince. LoadGame mirrors it.
		DravatroSerialization.DravatroSerializer<int[]>.Write( ao_OutputStream, m_Levels );
		DravatroSerialization.DravatroSerializer<int>.Write( ao_OutputStream, m_ShowAverage );
		DravatroSerialization.DravatroSerializer<int>.Write( ao_OutputStream, m_NumberOfShowCompleted );
		DravatroSerialization.DravatroSerializer<int>.Write( ao_OutputStream, m_VisitorAverage );
		DravatroSerialization.DravatroSerializer<int>.Write( ao_OutputStream, m_NumberOfVisitors );
		DravatroSerialization.DravatroSerializerClass<List<SeaAnimal>, SeaAnimal>.Write( ao_OutputStream, m_SeaAnimals );

		DravatroSerialization.DravatroSerializer<string[]>.Write( ao_OutputStream, m_CustomDecorUnlocked.ToArray() );
		DravatroSerialization.DravatroSerializerClass<List<Gate>, Gate>.Write( ao_OutputStream, m_Gates );
		// The current server UTC time is stored so the next load can measure the time spent away.
		DravatroSerialization.DravatroSerializer<long>.Write( ao_OutputStream, ServerTime.UtcNow.Ticks );

		DravatroSerialization.DravatroSerializer<int>.Write (ao_OutputStream, m_LevelDoneSince );
	}

	//----------------------------
	public void LoadGame( BinaryReader ao_InputStream)
	{
		// m_Levels is replaced by the stored array.
		DravatroSerialization.DravatroSerializer<int[]>.Read( ao_InputStream, ref m_Levels );
		DravatroSerialization.DravatroSerializer<int>.Read( ao_InputStream, ref m_ShowAverage );
		DravatroSerialization.DravatroSerializer<int>.Read( ao_InputStream, ref m_NumberOfShowCompleted );
		DravatroSerialization.DravatroSerializer<int>.Read( ao_InputStream, ref m_VisitorAverage );
		DravatroSerialization.DravatroSerializer<int>.Read( ao_InputStream, ref m_NumberOfVisitors );
		// The out parameter replaces m_SeaAnimals and m_Gates with new lists.
		DravatroSerialization.DravatroSerializerClass<List<SeaAnimal>, SeaAnimal>.Read( ao_InputStream, out m_SeaAnimals );

		string[] customDecorUnlocked = new string[0];
		DravatroSerialization.DravatroSerializer<string[]>.Read( ao_InputStream, ref customDecorUnlocked );
        m_CustomDecorUnlocked = new List<string>(customDecorUnlocked);

		DravatroSerialization.DravatroSerializerClass<List<Gate>, Gate>.Read( ao_InputStream, out m_Gates );
		long t_Ticks = 0;
        DravatroSerialization.DravatroSerializer<long>.Read(ao_InputStream, ref t_Ticks);
		// The time between the saved stamp and now becomes offline energy. For example, a save two
		// hours old credits 7200 seconds.
		DateTime timeNow = ServerTime.UtcNow;
		DateTime lastDateTime = new DateTime( t_Ticks );
		TimeSpan interval = timeNow.Subtract( lastDateTime );
		m_TimeAfterLastRun = (float)interval.TotalSeconds;
		GiveOfflineEnergy( m_TimeAfterLastRun );
		// No gate stays selected after a load.
		m_CurrentGate = null;

		DravatroSerialization.DravatroSerializer<int>.Read(ao_InputStream, ref m_LevelDoneSince );
	}
}
