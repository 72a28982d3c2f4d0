/*
 * Holds the player's saved progress as one process-wide GameProgress, read from progress.xml in
 * the persistent data folder the first time instance is read. A custom IXmlSerializable form
 * writes the counters and flags as attributes, then each collection as a child element list, and
 * ReadXml walks those lists forward in the same order. Save writes the file, optionally pushes it
 * to cloud storage, then snapshots; Revert restores the snapshot or rereads the file, and Clone
 * deep-copies every collection so the snapshot and the live instance never share one. CloudSync
 * swaps in the cloud copy when it is newer.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;

// This class stores the progress of a game and serializes it as xml
[Serializable]
public sealed class GameProgress : IXmlSerializable, ICloneable {
	// Static.
	public const string progressFileName = "progress.xml";
	/// <summary>
	/// Can be set before LocalPath is first read; once the path is cached, later changes have no
	/// effect.
	/// </summary>
	public static string persistentDataPath;
	/// <summary>
	/// Null until TakeSnapshot runs; Revert fills it from disk if needed.
	/// </summary>
	private static GameProgress snapshot = null;

	public static GameProgress instance {
		get {
			// The nested class's static constructor runs on first access, so the file is read only
			// when progress is first wanted.
			return GameProgressInstance.instance;
		}
		private set {
			GameProgressInstance.instance = value;
		}
	}

	/// <summary>
	/// Whether saved progress is also copied to cloud storage.
	/// </summary>
	public static bool cloudSave = false;

	public static string LocalPath {
		get {
			// Computed once and cached; Application.persistentDataPath is used only if no path was
			// set.
			if (_localPath == null) {
				if (persistentDataPath == null) {
					persistentDataPath = Application.persistentDataPath;
				}
				_localPath = Path.Combine(persistentDataPath, progressFileName);
			}
			return _localPath;
		}
	}

	/// <summary>
	/// Support for the GameProgressInstance.
	/// Load the game progress data from the specified path.
	/// </summary>
	private static GameProgress LoadFromPath(string path) {
		// A missing file gives fresh progress. XmlSerializer builds the object with the
		// parameterless constructor before calling ReadXml, so the file only overrides the fresh
		// state, and it reports a malformed file as InvalidOperationException.
		Debug.Log("Attempting progress load from " + path);

		if (File.Exists(path)) {
			XmlSerializer serializer = new XmlSerializer(typeof(GameProgress));
			using (FileStream fileStream = new FileStream(path, FileMode.Open)) {
				return serializer.Deserialize(fileStream) as GameProgress;
			}
		} else {
			return new GameProgress();
		}
	}

	public static void CloudSync() {
		// Replaces local progress only when the cloud copy was saved after the local file was last
		// written.
		if (CloudStorage.SavedAt(progressFileName) > File.GetLastWriteTimeUtc(LocalPath)) {
			instance = LoadFromPath(CloudStorage.PathOf(progressFileName));
			// Saving rewrites the local file, pushes it back to the cloud when enabled, and
			// refreshes the snapshot.
			instance.Save();
		}
	}

	public static void TakeSnapshot() {
		// Cloned so later changes to the live instance do not alter the snapshot.
		snapshot = (GameProgress)instance.Clone();
	}

	public static void Revert() {
		if (snapshot == null) {
			// With no snapshot yet, the last saved file is the restore point.
			snapshot = LoadFromPath(LocalPath);
		}
		// Cloned again so the snapshot stays intact for further reverts.
		instance = (GameProgress)snapshot.Clone();
	}

	/// <summary>
	/// Allocates empty collections; the constructor needs it before Reset, and Clone needs it to
	/// replace the references MemberwiseClone shares.
	/// </summary>
	private void Init() {
		levels = new Dictionary<string, LevelProgress>();
		abilities = new HashSet<CollectibleAbility>();
		hearts = new HashSet<string>();
		orbBoxes = new HashSet<string>();
		pedestals = new HashSet<PedestalSlideshow.SetSlides>();
		purchases = new Dictionary<string, bool>();
		collection = new HashSet<string>();
		tome = new HashSet<string>();
		babyBookUnlocks = new HashSet<string>();
	}

	/// <summary>
	/// For the client to interface with, direct as they wish.
	/// </summary>
	public void Reset() {

		// Resets counters, notices, levels and some collections, but leaves orbsCollected,
		// noticeTome, purchases, tome pages and baby book unlocks as they are.
		noticeCutscenes = false;
		noticeBabyBook = false;
		noticeCollection = false;
		longestSpace = 0;
		deathCount = 0;
		levels.Clear();
		// Every story level is registered, so fresh or reset progress can be looked up by name.
		foreach (LevelDetails details in LevelMetadatas.Instance.levels) {
			EnsureLevel(details);
		}
		abilities.Clear();
		hearts.Clear();
		orbBoxes.Clear();
		pedestals.Clear();
		collection.Clear();
		// The constructor calls Reset, so fresh progress starts with resetCount 1, and each later
		// Reset adds one.
		resetCount++;
	}

	/// <summary>
	/// Write the game progress to the local path and take a new snapshot.
	/// </summary>
	public void Save() {
		XmlSerializer serializer = new XmlSerializer(typeof(GameProgress));
		// FileMode.Create truncates an existing file before writing.
		using (FileStream fileStream = new FileStream(LocalPath, FileMode.Create)) {
			serializer.Serialize(fileStream, this);
		}
		// Runs after the file is closed, so the cloud receives the file just written.
		CopyToCloud();
		TakeSnapshot();
	}

	private static void CopyToCloud() {
		if (cloudSave) {
			CloudStorage.Put(LocalPath);
		}
	}

	private class GameProgressInstance {
		internal static GameProgress instance;
		/// <summary>
		/// Runs once, on the first read of GameProgress.instance.
		/// </summary>
		static GameProgressInstance() {
			try {
				instance = LoadFromPath(LocalPath);
			} catch (InvalidOperationException) {
				// A malformed file loads as fresh progress, as an absent one does.
				instance = new GameProgress();
			}
		}
	}

	private static string _localPath = null;

	public int longestSpace;
	public int orbsCollected;
	public int deathCount;
	public int resetCount;
	public bool noticeCutscenes;
	public bool noticeBabyBook;
	public bool noticeTome;
	public bool noticeCollection;

	// levels[levelName] = levelObject
	private Dictionary<string, LevelProgress> levels;

	// binary true/false switch that will hold a collectible ability
	private HashSet<CollectibleAbility> abilities;

	private HashSet<string> hearts;
	private HashSet<string> orbBoxes;
	private HashSet<PedestalSlideshow.SetSlides> pedestals;
	// purchases[id] = active
	private Dictionary<string, bool> purchases;  //!< Which in-app purchases have being completed, with flag for on/off state.
	private HashSet<string> collection;
	private HashSet<string> tome;
	private HashSet<string> babyBookUnlocks;

	public int HeartsCollected { get { return hearts.Count; } }

	/// <summary>
	/// Throws for a name that was never registered; use ContainsLevel or EnsureLevel first.
	/// </summary>
	public LevelProgress this[string levelName] {
		get {
			return levels[levelName];
		}
	}

	public int AbilityCount {
		get { return abilities.Count; }
	}

	private GameProgress() {
		Init();
		// Init must come first, since Reset clears collections it assumes exist.
		Reset();
	}

	/// <summary>
	/// Un-lock all levels.    For QA.
	/// </summary>
	public void UnlockLevels() {
		foreach (LevelProgress l in levels.Values) {
			l.completed = true;
		}
	}

	public bool ContainsLevel(string levelName) {
		return levels.ContainsKey(levelName);
	}

	/// <summary>
	/// Does nothing if a level with that name is already registered.
	/// </summary>
	public void EnsureLevel(LevelDetails levelDetails) {
		if (!ContainsLevel(levelDetails.name)) {
			levels.Add(levelDetails.name, new LevelProgress(levelDetails));
		}
	}

	public void GrantAllAbilites() {
		foreach (CollectibleAbility a in Enum.GetValues(typeof(CollectibleAbility))) {
			Learn(a);
		}
	}

	public void Learn(CollectibleAbility ability) {
		abilities.Add(ability);
	}

	public bool IsLearned(CollectibleAbility ability) {
		return abilities.Contains(ability);
	}

	public void CollectHeart(string id) {
		// Empty ids are ignored; a null id cannot pass the Length check.
		if (id.Length > 0 && !hearts.Contains(id)) {
			hearts.Add(id);
		}
	}

	public bool IsHeartCollected(string id) {
		return hearts.Contains(id);
	}

	public bool IsOrbBoxCollected(string id) {
		return orbBoxes.Contains(id);
	}

	public void CollectOrbBox(string id) {
		// Null and empty ids are ignored.
		if (!string.IsNullOrEmpty(id) && !IsOrbBoxCollected(id)) {
			orbBoxes.Add(id);
		}
	}

	public bool IsPedestalFound(PedestalSlideshow.SetSlides slides) {
		return pedestals.Contains(slides);
	}

	public void FindPedestal(PedestalSlideshow.SetSlides slides, bool menuNotice = true) {
		// The notice flag is raised only on the first find; ReadXml passes false so loading raises
		// no notices.
		if (!IsPedestalFound(slides)) {
			pedestals.Add(slides);
			if (menuNotice) {
				noticeCutscenes = true;
			}
		}
	}

	public int PedestalCount {  //!< Number of found pedestals.
		get { return pedestals.Count; }
	}

	public bool IsPurchaseActive(string id) {
		// An id never stored counts as inactive.
		return purchases.ContainsKey(id) ? purchases[id] : false;
	}

	public bool IsPurchaseStored(string id) {
		return purchases.ContainsKey(id);
	}

	public bool IsPurchaseOrSuperStored(string id) {
		// True if the id or any id down its supersededBy chain is stored. Example: A superseded by
		// B, B by C, only C stored: A no, B no, C yes, so true.
		return IsPurchaseStored(id) || (string.IsNullOrEmpty(PurchasableData.instance[id].supersededBy) ? false : IsPurchaseOrSuperStored(PurchasableData.instance[id].supersededBy));
	}

	public bool IsPurchaseObsolete(string id) {
		// An id is obsolete once its obsoletedBy purchase, or anything superseding that, is
		// stored.
		return string.IsNullOrEmpty(PurchasableData.instance[id].obsoletedBy) ? false : IsPurchaseOrSuperStored(PurchasableData.instance[id].obsoletedBy);
	}

	/// <summary>
	/// Add a purchase id.  Optionally, enable/disable it without erasing flag.
	/// </summary>
	public void AddPurchase(string id, bool active = true) {
		// if it doesn't exist, add
		bool was;
		// TryGetValue leaves was false for a new id, so a new active id goes on to
		// SetPurchaseActive and switches off its group, while a new inactive id is only added.
		if (!purchases.TryGetValue(id, out was)) {
			purchases.Add(id, active);
		}

		if (was != active) {
			SetPurchaseActive(id, active);
		}
	}

	/// <summary>
	/// Remove a purchase id.
	/// </summary>
	public void RemovePurchase(string id) {
		if (purchases.ContainsKey(id)) {
			purchases.Remove(id);
		}
	}

	/// <summary>
	/// Enable or disable an existing purchase.  No effect if the id doesn't already exist.
	/// </summary>
	public void SetPurchaseActive(string id, bool enable = true) {
		if (purchases.ContainsKey(id)) {
			// found
			if (enable && PurchasableData.instance.Contains(id)) {
				// must disable anything conflicting
				string group = PurchasableData.instance[id].group;
				if (!string.IsNullOrEmpty(group)) {
					// Keys are copied first so values can be written while looping.
					foreach (string i in new List<string>(purchases.Keys)) {
						if (group.Equals(PurchasableData.instance[i].group)) {
							// This also clears id itself when it shares the group; the final write
							// then sets it to enable. Example: X active, Y enabled in the same
							// group gives X false, Y true.
							purchases[i] = false;
						}
					}
				}
			}

			purchases[id] = enable;
		}
	}

	public bool AdRemovalPurchased {
		get {
			// Any stored purchase that removes ads counts, whether or not its active flag is set.
			foreach (string key in purchases.Keys) {
				if (PurchasableData.instance.Contains(key)) {
					if (PurchasableData.instance[key].removesAds) {
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// True if the collectible item was collected.
	/// </summary>
	public bool IsItemCollected(string id) {
		return collection.Contains(id);
	}

	/// <summary>
	/// Add a collectible to the collection, if it isn't already.
	/// </summary>
	public void AddCollectedItem(string id, bool menuNotice = true) {
		if (!IsItemCollected(id)) {
			collection.Add(id);
			if (menuNotice) {
				noticeCollection = true;
			}
		}
	}

	public int CollectionCount {  //!< how many collectibles added.
		get { return collection.Count; }
	}

	/// <summary>
	/// True if the tome page was bought and unlocked.
	/// </summary>
	public bool IsTomePagePurchased(string id) {
		// Ids are lowercased for both lookup and insertion, so "PageA" and "pagea" are the same
		// page.
		return tome.Contains(id.ToLower());
	}

	/// <summary>
	/// Add a tome page to the tome, if it isn't already.
	/// </summary>
	public void PurchaseTomePage(string id, bool menuNotice = true) {
		string lcid = id.ToLower();
		if (!IsTomePagePurchased(lcid)) {
			tome.Add(lcid);
			if (menuNotice) {
				noticeTome = true;
			}
		}
	}

	public int TomePageCount {  //!< how many tome pages bought.
		get { return tome.Count; }
	}

	public bool IsBabyFound(string id) {
		return babyBookUnlocks.Contains(id);
	}

	public void AddBabyBookUnlock(string id, bool menuNotice = true) {
		if (!IsBabyFound(id)) {
			babyBookUnlocks.Add(id);
			if (menuNotice) {
				noticeBabyBook = true;
			}
		}
	}

	public int BabyBookCount {  //!< How many babies unlocked.
		get { return babyBookUnlocks.Count; }
	}

	public bool IsHiddenPointCollected(LevelDetails level) {
		// Transmission names a SetSlides member and is parsed case-sensitively, throwing if not a
		// member; Collection and Heart look up ids directly; other kinds never count.
		switch (level.hidden) {
		case LevelHidden.Transmission:
			return IsPedestalFound((PedestalSlideshow.SetSlides)Enum.Parse(typeof(PedestalSlideshow.SetSlides), level.hiddenItemName));
		case LevelHidden.Collection:
			return IsItemCollected(level.hiddenItemName);
		case LevelHidden.Heart:
			return IsHeartCollected(level.hiddenItemName);
		default:
			return false;
		}
	}

	// Serialization
	public System.Xml.Schema.XmlSchema GetSchema() {
		return null;
	}

	public void WriteXml(XmlWriter writer) {
		// Attributes must be written before any child element of the root element.
		writer.WriteAttributeString("orbsCollected", orbsCollected.ToString());
		writer.WriteAttributeString("deathCount", deathCount.ToString());
		writer.WriteAttributeString("longestSpace", longestSpace.ToString());
		writer.WriteAttributeString("resetCount", resetCount.ToString());
		writer.WriteAttributeString("noticeCutscenes", noticeCutscenes.ToString());
		writer.WriteAttributeString("noticeBabyBook", noticeBabyBook.ToString());
		writer.WriteAttributeString("noticeTome", noticeTome.ToString());
		writer.WriteAttributeString("noticeCollection", noticeCollection.ToString());
		// Sections follow a fixed order: Levels, Hearts, OrbBoxes, Pedestals, Purchases,
		// Collection, Tome, Abilities, BabyBook; ReadXml only moves forward, so it depends on this
		// order.
		writer.WriteStartElement("Levels");

		// Each level is written as its own LevelProgress element by its own serializer.
		XmlSerializer levelSerializer = new XmlSerializer(typeof(LevelProgress));
		foreach (KeyValuePair<string, LevelProgress> entry in levels) {
			levelSerializer.Serialize(writer, entry.Value);
		}

		writer.WriteEndElement();
		writer.WriteStartElement("Hearts");

		foreach (string heartName in hearts) {
			writer.WriteStartElement("Heart");
			writer.WriteAttributeString("name", heartName);
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
		writer.WriteStartElement("OrbBoxes");

		foreach (string boxName in orbBoxes) {
			writer.WriteStartElement("OrbBox");
			writer.WriteAttributeString("name", boxName);
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
		writer.WriteStartElement("Pedestals");

		foreach (PedestalSlideshow.SetSlides slide in pedestals) {
			writer.WriteStartElement("Pedestal");
			writer.WriteAttributeString("slides", slide.ToString());
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
		writer.WriteStartElement("Purchases");

		foreach (KeyValuePair<string, bool> purchase in purchases) {
			writer.WriteStartElement("Purchase");
			writer.WriteAttributeString("name", purchase.Key);
			writer.WriteAttributeString("active", purchase.Value.ToString());
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
		writer.WriteStartElement("Collection");

		foreach (string item in collection) {
			writer.WriteStartElement("Item");
			writer.WriteAttributeString("name", item);
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
		writer.WriteStartElement("Tome");

		foreach (string page in tome) {
			writer.WriteStartElement("Page");
			writer.WriteAttributeString("name", page);
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
		writer.WriteStartElement("Abilities");

		foreach (CollectibleAbility ability in abilities) {
			writer.WriteStartElement("Ability");
			writer.WriteAttributeString("name", ability.ToString());
			writer.WriteEndElement();
		}

		writer.WriteEndElement();

		writer.WriteStartElement("BabyBook");

		foreach (string baby in babyBookUnlocks) {
			writer.WriteStartElement("Baby");
			writer.WriteAttributeString("name", baby);
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
	}

	public void ReadXml(XmlReader reader) {
		int i = 0;
		bool b = false;

		// A missing or unparsable attribute leaves the constructor's value; bool.ToString writes
		// "True", which TryParse reads back.
		if (Int32.TryParse(reader["orbsCollected"], out i)) {
			this.orbsCollected = i;
		}

		i = 0;
		if (Int32.TryParse(reader["deathCount"], out i)) {
			this.deathCount = i;
		}

		i = 0;
		if (Int32.TryParse(reader["longestSpace"], out i)) {
			this.longestSpace = i;
		}

		i = 0;
		if (Int32.TryParse(reader["resetCount"], out i)) {
			this.resetCount = i;
		}

		i = 0;
		if (Boolean.TryParse(reader["noticeCutscenes"], out b)) {
			this.noticeCutscenes = b;
		}
		b = false;

		if (Boolean.TryParse(reader["noticeBabyBook"], out b)) {
			this.noticeBabyBook = b;
		}
		b = false;

		if (Boolean.TryParse(reader["noticeTome"], out b)) {
			this.noticeTome = b;
		}
		b = false;

		if (Boolean.TryParse(reader["noticeCollection"], out b)) {
			this.noticeCollection = b;
		}

		// Each Deserialize call moves past one level element, and the loop stops at the Levels end
		// tag.
		if (reader.ReadToDescendant("Levels")) {
			if (reader.ReadToDescendant("LevelProgress")) {
				XmlSerializer levelSerializer = new XmlSerializer(typeof(LevelProgress));
				while (reader.NodeType != XmlNodeType.EndElement) {
					LevelProgress p = (levelSerializer.Deserialize(reader) as LevelProgress);
					if (p != null) {
						// Loaded levels replace the ones Reset seeded by name, while seeded levels
						// absent from the file stay.
						levels[p.m_levelName] = p;
					}
				}
			}
		}

		// Each section is found by moving forward through siblings, so a section out of WriteXml's
		// order is not found.
		if (reader.ReadToNextSibling("Hearts")) {
			hearts.Clear();
			if (reader.ReadToDescendant("Heart")) {
				do {
					CollectHeart(reader.GetAttribute("name"));
				}
				while (reader.ReadToNextSibling("Heart"));
			}
		}

		if (reader.ReadToNextSibling("OrbBoxes")) {
			orbBoxes.Clear();
			if (reader.ReadToDescendant("OrbBox")) {
				do {
					CollectOrbBox(reader["name"]);
				}
				while (reader.ReadToNextSibling("OrbBox"));
			}
		}

		if (reader.ReadToNextSibling("Pedestals")) {
			pedestals.Clear();
			if (reader.ReadToDescendant("Pedestal")) {
				do {
					// An unknown slides name makes Enum.Parse throw, which fails the whole load.
					FindPedestal((PedestalSlideshow.SetSlides)Enum.Parse(typeof(PedestalSlideshow.SetSlides), reader["slides"]), menuNotice: false);
				}
				while (reader.ReadToNextSibling("Pedestal"));
			}
		}

		if (reader.ReadToNextSibling("Purchases")) {
			purchases.Clear();
			if (reader.ReadToDescendant("Purchase")) {
				do {
					bool active = false;
					// A missing or malformed active flag reads as false.
					bool.TryParse(reader["active"], out active);
					// Going through AddPurchase reapplies group exclusion, so of two active
					// purchases in one group only the later one stays active.
					AddPurchase(reader["name"], active);
				}
				while (reader.ReadToNextSibling("Purchase"));
			}
		}

		if (reader.ReadToNextSibling("Collection")) {
			collection.Clear();
			if (reader.ReadToDescendant("Item")) {
				do {
					AddCollectedItem(reader["name"], menuNotice: false);
				}
				while (reader.ReadToNextSibling("Item"));
			}
		}

		if (reader.ReadToNextSibling("Tome")) {
			tome.Clear();
			if (reader.ReadToDescendant("Page")) {
				do {
					// PurchaseTomePage lowercases the id again on the way in.
					PurchaseTomePage(reader["name"], menuNotice: false);
				}
				while (reader.ReadToNextSibling("Page"));
			}
		}

		if (reader.ReadToNextSibling("Abilities")) {
			abilities.Clear();
			if (reader.ReadToDescendant("Ability")) {
				do {
					// Names are matched case-sensitively; an unknown ability throws and the load
					// fails.
					Learn((CollectibleAbility)Enum.Parse(typeof(CollectibleAbility), reader["name"]));
				}
				while (reader.ReadToNextSibling("Ability"));
			}
		}

		if (reader.ReadToNextSibling("BabyBook")) {
			babyBookUnlocks.Clear();
			if (reader.ReadToDescendant("Baby")) {
				do {
					AddBabyBookUnlock(reader["name"], false);
				}
				while (reader.ReadToNextSibling("Baby"));
			}
		}
	}

	public object Clone() {
		// MemberwiseClone copies the counters and flags but would share every collection, so Init
		// gives the clone new ones to fill.
		GameProgress result = (GameProgress)this.MemberwiseClone();
		result.Init();

		foreach (LevelProgress l in levels.Values) {
			// Levels are cloned one by one, keyed by each level's own name.
			result.levels.Add(l.m_levelName, (LevelProgress)l.Clone());
		}

		foreach (string h in hearts) {
			result.hearts.Add(h);
		}

		foreach (string b in orbBoxes) {
			result.orbBoxes.Add(b);
		}

		foreach (PedestalSlideshow.SetSlides p in pedestals) {
			result.pedestals.Add(p);
		}

		foreach (KeyValuePair<string, bool> kv in purchases) {
			result.purchases.Add(kv.Key, kv.Value);
		}

		foreach (string i in collection) {
			result.collection.Add(i);
		}

		foreach (string i in tome) {
			result.tome.Add(i);
		}

		foreach (CollectibleAbility a in abilities) {
			result.abilities.Add(a);
		}

		foreach (string a in babyBookUnlocks) {
			result.babyBookUnlocks.Add(a);
		}

		return result;
	}
}
