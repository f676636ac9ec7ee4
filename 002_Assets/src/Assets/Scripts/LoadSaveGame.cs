/*
 * Stores saved games as .wolfquest files in a WolfQuest folder under the user's documents or home
 * directory, and draws the window for choosing, naming, loading and saving them. All state is
 * static and shared: Init sets savePath, CacheFilenames fills cachedFiles and saveList and clears
 * the selection, and WindowFunction draws from those on every GUI pass. The Load button only
 * records saveName and starts the main game level. PreLoad moves the spawn marker to the saved
 * pose and Load later moves the player onto that marker, so PreLoad must run first. Save collects
 * from the live scene what Load restores.
 */
using System;
using System.IO;

/*
	LoadSaveGame
	File i/o for saving/loading saved games. Also contains the text display utils for the button.
*/

[System.Serializable]
public class LoadSaveGame : UnityEngine.MonoBehaviour
{

	/// <summary>
	/// Maps each save file name, extension included, to its last write time as a short
	/// date-and-time string; GetFileList rebuilds it and TimeForSave reads it.
	/// </summary>
	public static System.Collections.Hashtable saveList;

	public static string saveName= string.Empty;
	public static UnityEngine.Vector2 scrollPosition;
	public static UnityEngine.Vector2 dimensions;
	public static bool selectLoadFile = false;
	public static bool selectSaveFile = false;
	/// <summary>
	/// After Init this ends with a separator, so a bare file name can be appended directly.
	/// </summary>
	public static string savePath = string.Empty;
	public static string PSC = "/";

	/// <summary>
	/// Save files in CompareFileInfo order; fileChoice and the rows WindowFunction draws index into
	/// this array.
	/// </summary>
	public static FileInfo[] cachedFiles;

	/// <summary>
	/// Prefix added to every key read through IntPref, FloatPref and StringPref; empty until Load
	/// sets it to loadedString.
	/// </summary>
	public static string loadedFlag = string.Empty;
	public static string loadedString = "SAVED_";

	/// <summary>
	/// Index into cachedFiles of the highlighted file, or -1 when nothing is chosen.
	/// </summary>
	public static int fileChoice = 0;
	public static string saveField = string.Empty;
	/// <summary>
	/// The fileChoice last copied into saveField, so the text field is refilled only when the
	/// selection changes and typed edits survive redraws.
	/// </summary>
	public static int lastFileChoice = -1;
	public static int lowerScrollInset = 120;

	public static void Init()
	{
		PSC = Path.DirectorySeparatorChar.ToString();
		if ( UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer )
			savePath = ( Environment.GetEnvironmentVariable ("USERPROFILE") + PSC ) + "My Documents";
		else
			savePath = Environment.GetEnvironmentVariable( "HOME" );
		// Only the Windows standalone player uses USERPROFILE; elsewhere, e.g. HOME=/home/user
		// gives /home/user/WolfQuest/.
		savePath = savePath + ( PSC + "WolfQuest" + PSC );

		if ( !Directory.Exists( savePath ) ) {
			UnityEngine.MonoBehaviour.print( "CREATING SAVED GAME PATH: " + savePath );
			Directory.CreateDirectory( savePath );
		}

		saveName = string.Empty;
	}

	/// <summary>
	/// Reads loadedFlag + nm: before Load, IntPref("Wolf Sex", 0) reads "Wolf Sex"; after Load it
	/// reads "SAVED_Wolf Sex", the key Load writes. def comes back when the key is absent.
	/// </summary>
	public static int IntPref( string nm, int def ) {
		return UnityEngine.PlayerPrefs.GetInt( loadedFlag + nm, def );
	}

	public static float FloatPref( string nm, float def ) {
		return UnityEngine.PlayerPrefs.GetFloat( loadedFlag + nm, def );
	}

	public static string StringPref( string nm, string def ) {
		return UnityEngine.PlayerPrefs.GetString( loadedFlag + nm, def );
	}

	/// <summary>
	/// Draws one GUI pass: a scrolling list of files with their times, then a name field in save
	/// mode and Cancel plus Load or Save. It indexes cachedFiles, so CacheFilenames must have run
	/// first.
	/// </summary>
	public static void WindowFunction( int windowID )
	{
	  if( windowID != 1 ) { return; }

	  UnityEngine.GUILayout.Space( 30 );
	  scrollPosition = UnityEngine.GUILayout.BeginScrollView( scrollPosition );
	  UnityEngine.GUILayout.BeginHorizontal();
	  UnityEngine.GUILayout.BeginVertical();

	  // tx keeps each displayed name so the Load button can rebuild the chosen file name.
	  string[] tx = new string[cachedFiles.Length];
	  string[] tm = new string[cachedFiles.Length];
	  for( int i = 0 ; i < cachedFiles.Length ; i += 1 ) {
		UnityEngine.GUILayout.BeginHorizontal();
		tx[i] = cachedFiles[i].Name.Replace( ".wolfquest", string.Empty );
		// An unselected row sets fileChoice when clicked; the selected row uses the
		// button_selected style and clicking it changes nothing.
		if( fileChoice != i ) {
		  if( UnityEngine.GUILayout.Button( tx[i] , UnityEngine.GUILayout.Width( dimensions.x - 230 ) ) ) { fileChoice = i; }
		}
		else {
		  if( UnityEngine.GUILayout.Button( tx[i] , "button_selected" , UnityEngine.GUILayout.Width( dimensions.x - 230 ) ) ) {}
		}

		UnityEngine.GUILayout.Space( 15 );
		tm[i] = TimeForSave( cachedFiles[i].Name );
		UnityEngine.GUILayout.Label( tm[i], "small_text", UnityEngine.GUILayout.Width( 150 ) );
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.Space( 5 );
	  }
	  UnityEngine.GUILayout.EndVertical();
	  UnityEngine.GUILayout.EndHorizontal();

	  UnityEngine.GUILayout.EndScrollView();

	  UnityEngine.GUILayout.Space( 10 );
	  // the lower row of buttons
	  UnityEngine.GUILayout.BeginHorizontal();
	  if( selectSaveFile ) {
		// Example: right after CacheFilenames both choices are -1 and saveField is null, so the
		// next branch fills in "newsave". Clicking row 2 makes them differ, so saveField becomes
		// that file's name without extension and lastFileChoice becomes 2, keeping later typing.
		if( lastFileChoice != fileChoice ) {
		  saveField = cachedFiles[fileChoice].Name.Replace( ".wolfquest", string.Empty );
		  lastFileChoice = fileChoice;
		} else if( saveField == null && fileChoice == -1 ) {
		  saveField = "newsave";
		}

		saveField = UnityEngine.GUILayout.TextField( saveField, 32, UnityEngine.GUILayout.Width( dimensions.x - 230 ) );

		UnityEngine.GUILayout.Space( 10 );
		if( typeof( ChatWindow ) != null ) { ChatWindow.chatActive = true; }
	  }

	  UnityEngine.GUILayout.FlexibleSpace();
	  if( UnityEngine.GUILayout.Button( "Cancel", UnityEngine.GUILayout.Width( 70 ) ) ) {
		selectLoadFile = false;
		selectSaveFile = false;
		if( typeof( ChatWindow ) != null ) { ChatWindow.chatActive = false; }
	  }

	  UnityEngine.GUILayout.Space( 15 );
	  // Short-circuiting means the Load button is drawn only in load mode and a click with
	  // fileChoice at -1 does nothing; outside load mode the Save branch is tried instead.
	  if( selectLoadFile && UnityEngine.GUILayout.Button( "Load", UnityEngine.GUILayout.Width( 70 ) ) && fileChoice >= 0 ) {
		saveName = tx[fileChoice] + ".wolfquest";

		selectSaveFile = false;
		selectLoadFile = false;
		if( typeof( ChatWindow ) != null ) { ChatWindow.chatActive = false; }

		UnityEngine.GameObject menu = UnityEngine.GameObject.Find( "Options" );
		if( menu != null ) {
		  UnityScript.Lang.UnityRuntimeServices.Invoke( menu.GetComponent( typeof( OptionsMenu ) ),"ToggleGUI",new object[0] { },typeof( UnityEngine.MonoBehaviour ) );
		}

		Splash scr = UnityEngine.Object.FindObjectOfType( typeof( Splash ) ) as Splash;
		if( scr != null ) { scr.doGUIStuff = false; }

		UnityScript.Lang.UnityRuntimeServices.Invoke( UnityEngine.Object.FindObjectOfType( typeof( QuestAlert ) ),"ShowAlert",new object[1] { 4 } ,typeof( UnityEngine.MonoBehaviour ) );
		UnityEngine.GameObject.Find( "Theme-Music" ).transform.parent = null;
		WindowManager.ClearAll();
		UnityEngine.Application.LoadLevel( NetworkController.mainGameLevel );

	  }
	  else if( selectSaveFile && UnityEngine.GUILayout.Button( "Save", UnityEngine.GUILayout.Width( 70 ) ) ) {
		Save( saveField + ".wolfquest" );
		selectSaveFile = false;
		selectLoadFile = false;
		if( typeof( ChatWindow ) != null ) { ChatWindow.chatActive = false; }
	  }

	  UnityEngine.GUILayout.FlexibleSpace();
	  UnityEngine.GUILayout.EndHorizontal();
	}

	/*
	  PreLoad( nm )
	  <param name="nm"> the name of the file to load</param>

	  <summary>Load enough information from the given file to place the player object at the appropriate locaton
	BEFORE the game level is created.</summary>
	*/
	public static void PreLoad( string nm )
	{
	  UnityEngine.MonoBehaviour.print( "Pre-loading saved data from: " + nm + " at " + UnityEngine.Time.time );

	  SaveGameFacade sgd = SaveGameFacade.ReadSave( savePath + nm );

	  // The scene must hold an object named WolfPlayerSpawn; only its pose is set here, for the
	  // player to be placed on later.
	  UnityEngine.Transform stp = UnityEngine.GameObject.Find( "WolfPlayerSpawn" ).transform;

	  stp.position = sgd.pcData.wolf.location;
	  stp.rotation = sgd.pcData.wolf.rotation;

	}

	/// <summary>
	/// Restores a save onto the loaded level. loadedFlag is set first, the player is moved to the
	/// marker PreLoad positioned, wolf attributes go into prefixed PlayerPrefs, then Physiology,
	/// mission data, mate, carcasses and NPC pack state are restored.
	/// </summary>
	public static void Load( string nm )
	{
		/*
		  <param name="nm"> the name of the file to load</param>
		  <summary>Load the saved game data from the appropriate file and place the player at the right
	  location with the right stats and the like.</summary>
		*/

	  loadedFlag = loadedString;
	  UnityEngine.MonoBehaviour.print( "Loading saved data from: '" + nm + "' at " + UnityEngine.Time.time );

	  SaveGameFacade sgd = SaveGameFacade.ReadSave( savePath + nm );
	  Physiology phy = WolfWalker.singleton.GetComponent( typeof( Physiology ) ) as Physiology;

	  UnityEngine.Transform stp = UnityEngine.GameObject.Find( "WolfPlayerSpawn" ).transform;

	  // The player copies the marker's pose, so without an earlier PreLoad it starts at the
	  // marker's default spot.
	  WolfWalker.singleton.transform.position = stp.position;
	  WolfWalker.singleton.transform.rotation = stp.rotation;

	  SaveGameFacade.Wolf wlf = sgd.pcData.wolf;

	  wlf.name = Lexicon.FilteredName( wlf.name );
	  NetworkController.localWolfName = wlf.name;
	  // These prefixed keys are what the Pref readers return now that loadedFlag is set, so a
	  // later Save writes the loaded attributes back out.
	  UnityEngine.PlayerPrefs.SetString( loadedString + "Wolf Name", wlf.name );
	  UnityEngine.PlayerPrefs.SetInt( loadedString + "Wolf Sex", ((int)wlf.sex) );
	  UnityEngine.PlayerPrefs.SetFloat( loadedString + "Wolf Pelt R", wlf.color.r );
	  UnityEngine.PlayerPrefs.SetFloat( loadedString + "Wolf Pelt G", wlf.color.g );
	  UnityEngine.PlayerPrefs.SetFloat( loadedString + "Wolf Pelt B", wlf.color.b );
	  UnityEngine.PlayerPrefs.SetInt( loadedString + "Wolf Pelt Number", wlf.peltIndex );
	  UnityEngine.PlayerPrefs.SetFloat( loadedString + "Wolf Speed", wlf.speed );
	  UnityEngine.PlayerPrefs.SetFloat( loadedString + "Wolf Strength", wlf.strength );
	  UnityEngine.PlayerPrefs.SetFloat( loadedString + "Wolf Stamina", wlf.stamina );
	  UnityEngine.PlayerPrefs.SetFloat( loadedString + "Wolf Size", wlf.size );

	  WolfWalker.singleton.SetupWolf();

	  WolfWalker.singleton.SetStatBonuses();

	  phy.sex = wlf.sex;
	  phy.creatureName = wlf.name;
	  phy.health = wlf.health;
	  phy.energy = wlf.energy;

	  MissionFSM.main.SetExperience( sgd.pcData.experience );
	  phy.experience = sgd.pcData.experience;

	  MissionFSM.main.SetPlayerStats( sgd.pcData.stats );

	  if( sgd.pcData.mate != null ) {
		UnityEngine.MonoBehaviour.print( "Loading mate data..." );

		UnityScript.Lang.UnityRuntimeServices.Invoke( UnityEngine.GameObject.Find( "Wolf Displays" ).GetComponent( typeof( WolfMeters ) ),"SetMateStatus",new object[1] { true } ,typeof( UnityEngine.MonoBehaviour ) );

		StrangerWolfTrigger.SetFirstMateFound( true );
		SaveGameFacade.MateData mt = sgd.pcData.mate;
		SaveGameFacade.Wolf mw = mt.wolf;

		// An empty mate name falls back to MyMate for setup and the name display.
		if( mw.name == string.Empty ) { mw.name = "MyMate"; }

		// The mate appears at the marker position; its saved location is not used.
		UnityEngine.GameObject m = MissionFSM.main.InstantiateMate( WolfWalker.singleton.transform, stp.position );
		UnityScript.Lang.UnityRuntimeServices.Invoke( UnityEngine.Object.FindObjectOfType( typeof( WolfMeters ) ),"SetMateStatus",new object[1] { true } ,typeof( UnityEngine.MonoBehaviour ) );
		UnityScript.Lang.UnityRuntimeServices.Invoke( UnityEngine.Object.FindObjectOfType( typeof( CompassController ) ),"RegisterMate",new object[1] { m.transform } ,typeof( UnityEngine.MonoBehaviour ) );

		WolfWalker.singleton.mate = m;
		UnityScript.Lang.UnityRuntimeServices.Invoke( m.GetComponent( typeof( Physiology ) ),"SetupMate",new object[4] { WolfWalker.singleton.GetComponent( typeof( Physiology ) ) ,mw.name ,mw.health ,mw.energy } ,typeof( UnityEngine.MonoBehaviour ) );
		Boo.Lang.Runtime.RuntimeServices.SetProperty( m.GetComponent( typeof( PlayerNameDisplay ) ), "wolfName", mw.name );

		WolfPelts peltIdents = ( WolfPelts )( m.GetComponentInChildren( typeof( WolfPelts ) ) );
		peltIdents.SetPeltColor( mw.color, m.transform );
		peltIdents.SetPeltTexture( mw.peltIndex, m.transform );

		UnityEngine.MonoBehaviour.print( Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", ( "Loaded mate: " ), Boo.Lang.Runtime.RuntimeServices.GetProperty( m.GetComponent( typeof( Physiology ) ), "creatureName" ) ) );

	  }
	  else {
		UnityEngine.MonoBehaviour.print( "No mate found" );
		UnityScript.Lang.UnityRuntimeServices.Invoke( UnityEngine.GameObject.Find( "Wolf Displays" ).GetComponent( typeof( WolfMeters ) ),"SetMateStatus",new object[1] { false } ,typeof( UnityEngine.MonoBehaviour ) );
		StrangerWolfTrigger.SetFirstMateFound( false );
	  }

	  // the yearling spawn area is a two kilometer square centered around the spawn location. this places a
	  // bounding box around that with appropriate dimensions.
	  UnityEngine.Bounds bds;
	  // A default Bounds has zero size at the origin; centring it on the spawn point and
	  // encapsulating four markers grows it to cover the fence.
	  bds = new UnityEngine.Bounds();
	  UnityEngine.GameObject fnc2 = UnityEngine.GameObject.Find( "Outer fence 2k" );
	  bds.center = UnityEngine.GameObject.Find( "WolfPlayerSpawn" ).transform.position;
	  // these four cartesian points are manually defined omni-directional markers near the
	  // four extremes of the fence.
	  bds.Encapsulate( fnc2.transform.Find( "Back" ).position );
	  bds.Encapsulate( fnc2.transform.Find( "Front" ).position );
	  bds.Encapsulate( fnc2.transform.Find( "Left" ).position );
	  bds.Encapsulate( fnc2.transform.Find( "Right" ).position );

	  // Carcasses outside the box are dropped. Contains checks all three axes, so the box's height
	  // spans only the heights of the spawn point and the four markers.
	  foreach( SaveGameFacade.Carcass carc  in sgd.carcasses ) {
		if( bds.Contains( carc.location ) ) {
		  MissionFSM.main.PlaceCarcass( carc.location, carc.foodValue );
		}
	  }

	  // load the persistence of first-met NPC packs and their dispersal thresholds
	  foreach (StrangerWolfTrigger swt in UnityEngine.Object.FindObjectsOfType(typeof(StrangerWolfTrigger)))
	  {
		// Saved entries match triggers by pack prefab name; unmatched entries are ignored, and if
		// two share a name the later one wins.
		foreach (SaveGameFacade.StrangerStatistics sws in sgd.pcData.npcsMetData)
		{
		  if (sws.triggerName == swt.npcPackPrefab.gameObject.name)
		  {
			swt.SetNPCsMet(sws.npcsMet);
			swt.SetDispersalThreshold(sws.dispersalThreshold);
		  }
		}
	  }

	  // restore which NPC pack members are dead
	  foreach( SaveGameFacade.StrangerWolf sw in sgd.strangerWolves ) {
		UnityEngine.GameObject o = UnityEngine.GameObject.Find( sw.packName );

		// Packs absent from the scene are skipped; for a found pack the member's dead flag is the
		// inverse of its saved alive flag.
		if ( o != null ) {

		  NPCPackDefinition pdef = o.GetComponent( typeof( NPCPackDefinition ) ) as NPCPackDefinition;
		  NPCWolfDefinition member = pdef.GetMemberByName( sw.name );

		  member.isDead = !sw.isAlive;
		}
	  }

	}

	/// <summary>
	/// Builds a save from the live scene and writes it with Persist at the end; nm is a bare file
	/// name under savePath.
	/// </summary>
	public static void Save( string nm )
	{
	  SaveGameFacade sgd = SaveGameFacade.NewSave( savePath + nm );
	  Physiology phy = WolfWalker.singleton.GetComponent( typeof( Physiology ) ) as Physiology;

	  sgd.pcData = new SaveGameFacade.PCData();

	  SaveGameFacade.Wolf wlf = new SaveGameFacade.Wolf();
	  wlf.location = WolfWalker.singleton.transform.position;
	  wlf.rotation = WolfWalker.singleton.transform.rotation;
	  wlf.sex = phy.sex;
	  wlf.name = phy.creatureName;
	  wlf.health = phy.health;
	  wlf.energy = phy.energy;

	  sgd.pcData.wolf = wlf;

	  sgd.pcData.experience = phy.experience;

	  // Name and sex from Physiology are replaced by pref values read with loadedFlag's prefix, as
	  // are pelt and stat values.
	  wlf.name = StringPref( "Wolf Name", string.Empty );
	  wlf.name = Lexicon.FilteredName( wlf.name );
	  wlf.sex = ( ( Sex )( IntPref( "Wolf Sex", 0 ) ) );
	  // Missing pelt and stat prefs default to 0.5; sex and pelt number default to 0.
	  wlf.color.r = FloatPref( "Wolf Pelt R", 0.5f );
	  wlf.color.g = FloatPref( "Wolf Pelt G", 0.5f );
	  wlf.color.b = FloatPref( "Wolf Pelt B", 0.5f );
	  wlf.peltIndex = IntPref( "Wolf Pelt Number", 0 );
	  wlf.speed = FloatPref( "Wolf Speed", 0.5f );
	  wlf.strength = FloatPref( "Wolf Strength", 0.5f );
	  wlf.stamina = FloatPref( "Wolf Stamina", 0.5f );
	  wlf.size = FloatPref( "Wolf Size", 0.5f );

	  sgd.pcData.stats = MissionFSM.main.GetPlayerStats();

	  // mate and mate properties, if any
	  if( WolfWalker.singleton.mate != null) {
		Physiology mate = WolfWalker.singleton.mate.GetComponent( typeof( Physiology ) ) as Physiology;

		SaveGameFacade.Wolf mw = new SaveGameFacade.Wolf();
		mw.location = mate.transform.position;
		mw.rotation = mate.transform.rotation;
		mw.sex = mate.sex;
		mw.name = mate.creatureName;
		mw.health = mate.health;
		mw.energy = mate.energy;

		WolfPelts wf = mate.GetComponentInChildren( typeof( WolfPelts ) ) as WolfPelts;
		mw.peltIndex = wf.peltIndex; 
		mw.color = wf.peltColor;

		SaveGameFacade.MateData m = new SaveGameFacade.MateData();
		m.wolf = mw;

		sgd.pcData.mate = m;
	  }

	  System.Collections.ArrayList carcasses = new System.Collections.ArrayList();
	  foreach( Carcass c in UnityEngine.Object.FindObjectsOfType( typeof( Carcass ) ) ) {
		SaveGameFacade.Carcass sc = new SaveGameFacade.Carcass();
		// A parented carcass is saved at its parent's position.
		if ( c.transform.parent ) {
		  sc.location = c.transform.parent.position;
		} else {
		  sc.location = c.transform.position;
		}
		sc.foodValue = c.foodPoints;
		carcasses.Add( sc );
	  }

	  sgd.carcasses = carcasses;

	  // store the 'met' values and dispersal thresholds of the NPC pack triggers
	  foreach (StrangerWolfTrigger trg in UnityEngine.Object.FindObjectsOfType(typeof(StrangerWolfTrigger)))
	  {
		// Each trigger's entry is keyed by its pack prefab's name, which Load matches on.
		SaveGameFacade.StrangerStatistics pkc = new SaveGameFacade.StrangerStatistics();
		pkc.triggerName = trg.npcPackPrefab.gameObject.name;
		pkc.npcsMet = trg.GetNPCsMet();
		pkc.dispersalThreshold = trg.GetDispersalThreshold();
		sgd.pcData.npcsMetData.Add(pkc);
	  }

	  // persist which npcs are dead.
	  System.Collections.ArrayList sta = new System.Collections.ArrayList();
	  foreach( NPCPackDefinition cpd in UnityEngine.Object.FindObjectsOfType( typeof( NPCPackDefinition ) ) ) {
		for( int i = 0 ; i < cpd.packMembers.Length ; i += 1 ) {
		  // Empty member slots are logged and skipped; other members are saved under their pack
		  // object's name, which Load looks up.
		  if( cpd.packMembers[i] == null ) { UnityEngine.MonoBehaviour.print( "No member here!" ); continue; }
		  SaveGameFacade.StrangerWolf st = new SaveGameFacade.StrangerWolf();
		  st.packName = cpd.gameObject.name;
		  st.name = cpd.packMembers[i].gameObject.name;
		  st.isAlive = !( cpd.packMembers[i].isDead );
		  sta.Add( st );
		}
	  }
	  sgd.strangerWolves = sta;

	  // make the save file available for loading
	  sgd.Persist();
	}

	/// <summary>
	/// Lists *.wolfquest files in savePath, sorts them into cachedFiles and rebuilds saveList from
	/// file name to write time.
	/// </summary>
	private static System.Collections.Hashtable GetFileList()
	{
	  saveList = null;
	  saveList = new System.Collections.Hashtable();
	  DirectoryInfo info = new DirectoryInfo( savePath );
	  FileInfo[] files = info.GetFiles( "*.wolfquest" );
	  System.Array.Sort( files, new CompareFileInfo() );
	  cachedFiles = files;
	  for( int i = 0 ; i < cachedFiles.Length; i += 1 ) {
		FileInfo curFile = files[i];
		string nm = curFile.Name;
		// "g" is the current culture's short date and short time pattern.
		string tm = curFile.LastWriteTime.ToString( "g" );
		saveList[nm] = tm;
	  }
	  return saveList;
	}

	/// <summary>
	/// Refreshes the file list and resets the window: saveField null and both choices -1, which
	/// WindowFunction turns into "newsave" in save mode, with the list scrolled to the top.
	/// </summary>
	public static void CacheFilenames()
	{
		if (saveList == null) saveList = new System.Collections.Hashtable();
		saveList = GetFileList();
		saveField = null;
		scrollPosition.x = scrollPosition.y = 0;
		fileChoice = -1;
		lastFileChoice = -1;
	}

	/// <summary>
	/// Returns saveList's keys; Hashtable order is unspecified, so this is not the sorted order of
	/// cachedFiles.
	/// </summary>
	public static System.Collections.ArrayList SaveList()
	{
	  System.Collections.ArrayList tmp = new System.Collections.ArrayList();

	  foreach( System.Collections.DictionaryEntry de in saveList	) {
		tmp.Add( de.Key );
	  }

	  return tmp;
	}

	/// <summary>
	/// Returns the formatted write time for a file name with extension, or null if the name is not
	/// in saveList.
	/// </summary>
	public static string TimeForSave( string nm ) { return ( saveList[nm] as string ); }

}
