/*
 * Turns a dictionary of daily event settings into today's active event and a list of the other
 * days' events, and exposes each event's effect as a flag that reads false while the feature is
 * disabled. Apply must run after Start, which creates the Events list; it validates and parses
 * each entry, applies and keeps the one whose weekday matches today in UTC, and lists the rest.
 * The feature window is the current local day, midnight to next midnight. PlayerPrefs keys that
 * embed the current date remember once-per-day state: the UI being shown, the letters prize and
 * the character picked for a character day.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Start and OnDisable also run in the editor outside play mode.
/// </summary>
[ExecuteInEditMode]
public class DailyEventsManager : Manager<DailyEventsManager> {
    /// <summary>
    /// Entry type names in the dictionary are matched to these names ignoring case; None entries
    /// are skipped by Apply.
    /// </summary>
    public enum EventType {
        None,
        MisterizerTripleJump,
        MisterizerSpecialJump,
        MoreMisteryBox,
        MoreEggs,
        SpecialOferRevive,
        SpecialOferSoftCurrency,
        CollectWord,
        CharacterDay
    }

    /// <summary>
    /// Read-only description of one event; its image is looked up by name only when Image is read.
    /// </summary>
    public class EventData {
        public EventData(EventType type, string title, string desc, string param, int weekDay, string imageName) {
            Type = type;
            Title = title;
            Description = desc;
            Param = param;
            WeekDay = weekDay;
            _imageName = imageName;
        }

        private string _imageName;

        public EventType Type {
            get;
            private set;
        }

        public string Title {
            get;
            private set;
        }

        public string Description {
            get;
            private set;
        }

        public string Param {
            get;
            private set;
        }

        public int WeekDay {
            get;
            private set;
        }

        /// <summary>
        /// Loads from Resources on every read; the result is null when no Texture2D exists under
        /// that name.
        /// </summary>
        public Texture2D Image {
            get {
                return Resources.Load(_imageName) as Texture2D;
            }
        }

        public override string ToString() {
            return string.Format("[EventIcon: Type={0}, Title={1}, Description={2}, Param={3}, ImageName={4}]", Type, Title, Description, Param, _imageName);
        }
    }

    /// <summary>
    /// Inspector pairing of an event type with the Resources name of its icon, used by Apply for
    /// every type except CharacterDay.
    /// </summary>
    [Serializable]
    public class EventIcon {
        [SerializeField]
        private EventType _event;
        [SerializeField]
        private string _imageName;
        
        public string ImageName {
            get {
                return _imageName;
            }
        }

        public EventType Event {
            get {
                return _event;
            }
        }
    }

#region serialized fields

    /// <summary>
    /// Pack multipliers, returned only while the matching offer event is active; otherwise the
    /// getters below return 1.
    /// </summary>
    [SerializeField]
    private float _coinsPackMultiplier = 1f;
    [SerializeField]
    private float _revivePackMultiplier = 1f;
    [SerializeField]
    private List<SpecialCharacter> _specialCharacters;
    [SerializeField]
    private List<EventIcon> _eventsIcon;
    [SerializeField]
    private List<Texture2D> _letters;

#endregion

#region properties

    public EventData CurrentEvent {
        get;
        private set;
    }

    public List<EventData> Events {
        get;
        private set;
    }

    /// <summary>
    /// Apply resets this to 0 when today's event has a different param from the previous current
    /// event.
    /// </summary>
    public int CollectedLetters {
        get;
        set;
    }

    /// <summary>
    /// Set by SetStartDate to local midnight of the current day; EndDate is 24 hours after it.
    /// </summary>
    public DateTime StartDate {
        get;
        private set;
    }

    public DateTime EndDate {
        get;
        private set;
    }

    public List<Texture2D> Letters {
        get {
            return _letters;
        }
    }

    public bool Enabled {
        get;
        private set;
    }

    public Dictionary<string, object> DailyEventDictionary {
        get;
        set;
    }

    /// <summary>
    /// Each flag getter combines the private flag set by ApplyEvent with Enabled, so turning the
    /// feature off hides every effect without clearing the flags.
    /// </summary>
    public bool MysteryBoxChanceInceasedEnabled {
        get {
            return Enabled && _mysteryBoxChanceInceasedEnabled;
        }
        private set {
            _mysteryBoxChanceInceasedEnabled = value;
        }
    }

    public bool EggChanceInceasedEnabled {
        get {
            return Enabled && _eggChanceInceasedEnabled;
        }
        private set {
            _eggChanceInceasedEnabled = value;
        }
    }

    /// <summary>
    /// Example: with a coins multiplier of 1.5 this returns 1.5 on an enabled soft currency offer
    /// day, and 1 on any other day.
    /// </summary>
    public float SoftCurrentyPackMultiplier {
        get {
            return SoftCurrentyPackMultiplierEnabled ? _coinsPackMultiplier : 1f;
        }
    }

    public float RevivePackMultiplier {
        get {
            return RevivePackMultiplierEnabled ? _revivePackMultiplier : 1f;
        }
    }

    public bool SpecialJump {
        get {
            return Enabled && _specialJump;
        }
        private set {
            _specialJump = value;
        }
    }

    public bool TripleJump {
        get {
            return Enabled && _tripleJump;
        }
        private set {
            _tripleJump = value;
        }
    }

    public bool SoftCurrentyPackMultiplierEnabled {
        get {
            return Enabled && _softCurrentyPackMultiplierEnabled;
        }
        private set {
            _softCurrentyPackMultiplierEnabled = value;
        }
    }

    public bool RevivePackMultiplierEnabled {
        get {
            return Enabled && _revivePackMultiplierEnabled;
        }
        private set {
            _revivePackMultiplierEnabled = value;
        }
    }

    public bool SpecialCharacterEnabled {
        get {
            return Enabled && _specialCharacterEnabled;
        }
        private set {
            _specialCharacterEnabled = value;
        }
    }

#endregion

    /// <summary>
    /// Raised by GiveLettersPrize after the prize has been recorded for the day.
    /// </summary>
    public Action AllLettersCollected;

    private bool _specialJump;
    private bool _tripleJump;
    private bool _softCurrentyPackMultiplierEnabled;
    private bool _revivePackMultiplierEnabled;
    private bool _mysteryBoxChanceInceasedEnabled;
    private bool _eggChanceInceasedEnabled;

    private bool _specialCharacterEnabled;
    /// <summary>
    /// Chosen by SelectSpecialCharacter; read by Apply for the event icon and by
    /// GetSelectedSpecialCharacter.
    /// </summary>
    private SpecialCharacter _specialCharacter;

    /// <summary>
    /// Events is created here, so Apply must not be called before Start.
    /// </summary>
    private void Start() {
        Events = new List<EventData>();

        if (Singleton<DefaultNotifications>.Instance != null) {
            // Hooks the notification scheduling callback; OnDisable removes the same handler.
            Singleton<DefaultNotifications>.Instance.EventScheduleNotifications += ScheduleDailyEventsNotifications;
        }
    }

    private void OnDisable() {
        if (Singleton<DefaultNotifications>.Instance != null) {
            Singleton<DefaultNotifications>.Instance.EventScheduleNotifications -= ScheduleDailyEventsNotifications;
        }
    }

    /// <summary>
    /// Rebuilds today's state from a settings dictionary. Enabled needs both an Enabled value that
    /// parses to true and time left in the current day. Each valid entry goes either to
    /// CurrentEvent, when its weekDay equals today's UTC day of week, or to Events. If several
    /// entries match today the last one wins, since each overwrites the flags and CurrentEvent; if
    /// none match, CurrentEvent keeps its previous value.
    /// </summary>
    public void Apply(Dictionary<string, object> dic, MovementController movementController) {
        DateTime today = DateTime.UtcNow;

        Events.Clear();

        // Must run before Enabled is computed, because RemaningTime depends on EndDate.
        SetStartDate();

        // A missing key or a null dictionary counts as false.
        Enabled = ExtractDictionaryBool(dic, "Enabled", false) && RemaningTime().TotalSeconds > 0;

        List<object> events = ExtractDictionaryList(dic, "Events");

        foreach (object e in events) {
            Dictionary<string, object> ev = e as Dictionary<string, object>;

            // A malformed entry is skipped; the entries after it are still read.
            if (!IsEventValid(ev)) {
                continue;
            }

            // weekDay uses DayOfWeek numbering, Sunday 0 through Saturday 6, and text that is not
            // an integer makes Apply throw.
            int weekDay = int.Parse(ev["weekDay"].ToString());
            // Parsing is case-insensitive; an unknown name throws.
            EventType type = (EventType)Enum.Parse(typeof(EventType), ev["type"].ToString(), true);

            if (type != EventType.None) {
                if ((int)today.DayOfWeek == weekDay) {
                    // Enabled is already set here, so when it is false the gated flags read false
                    // and ApplyEvent neither raises MaxJumps nor picks a character.
                    ApplyEvent(type, movementController);

                    string imageName = string.Empty;

                    if (type == EventType.CharacterDay) {
                        // Uses the character that ApplyEvent has just picked for a CharacterDay
                        // entry.
                        imageName = _specialCharacter.ImageName;
                    }
                    else {
                        EventIcon icon = _eventsIcon.Find(i => i.Event == type);

                        imageName = icon.ImageName;
                    }

                    // A change of param between the previous and the new current event resets the
                    // letter count; on the first Apply, with no current event yet, the count is
                    // kept.
                    if (CurrentEvent != null && CurrentEvent.Param != ev["param"].ToString()) {
                        CollectedLetters = 0;
                    }

                    CurrentEvent = new EventData(type,
                        ev["title"].ToString(),
                        ev["description"].ToString(),
                        ev["param"].ToString(),
                        weekDay,
                        imageName);
                }
                else {
                    // Other days' entries are stored with no image name.
                    Events.Add(new EventData(type,
                        ev["title"].ToString(),
                        ev["description"].ToString(),
                        ev["param"].ToString(),
                        weekDay,
                        string.Empty));
                }
            }
        }
    }

    /// <summary>
    /// Stores today's local date once under a key built from that date and reads it back, so
    /// StartDate is midnight at the start of the local day, since ToShortDateString keeps no time
    /// of day. The key pads day and month to two digits and orders them day, month, year.
    /// </summary>
    private void SetStartDate() {
        DateTime now = DateTime.Now;
        string key = string.Format("EVENTSTART{0:00}{1:00}{2:00}", now.Day, now.Month, now.Year);

        if (!PlayerPrefs.HasKey(key)) {
            PlayerPrefs.SetString(key, now.ToShortDateString());
            PlayerPrefs.Save();
        }

        StartDate = DateTime.Parse(PlayerPrefs.GetString(key, string.Empty));
        // With EndDate at the next midnight, RemaningTime at 18:00 local time is 6 hours.
        EndDate = StartDate.AddSeconds(24 * 60 * 60);
    }

    public TimeSpan RemaningTime() {
        return EndDate - DateTime.Now;
    }

    /// <summary>
    /// All five keys must be present; their values are only checked when Apply parses them.
    /// </summary>
    private bool IsEventValid(Dictionary<string, object> ev) {
        return ev != null &&
               ev.ContainsKey("weekDay") &&
               ev.ContainsKey("type") &&
               ev.ContainsKey("title") &&
               ev.ContainsKey("description") &&
               ev.ContainsKey("param");
    }

    /// <summary>
    /// Each case sets every flag, so after the switch at most one flag is on, and none for
    /// CollectWord.
    /// </summary>
    private void ApplyEvent(EventType type, MovementController movementController) {
        switch (type) {
            case EventType.MisterizerTripleJump: {
                TripleJump = true;
                SpecialJump = false;
                SoftCurrentyPackMultiplierEnabled = false;
                RevivePackMultiplierEnabled = false;
                MysteryBoxChanceInceasedEnabled = false;
                EggChanceInceasedEnabled = false;
                SpecialCharacterEnabled = false;
                break;
            }
            case EventType.MisterizerSpecialJump: {
                TripleJump = false;
                SpecialJump = true;
                SoftCurrentyPackMultiplierEnabled = false;
                RevivePackMultiplierEnabled = false;
                MysteryBoxChanceInceasedEnabled = false;
                EggChanceInceasedEnabled = false;
                SpecialCharacterEnabled = false;
                break;
            }
            case EventType.MoreMisteryBox: {
                TripleJump = false;
                SpecialJump = false;
                SoftCurrentyPackMultiplierEnabled = false;
                RevivePackMultiplierEnabled = false;
                MysteryBoxChanceInceasedEnabled = true;
                EggChanceInceasedEnabled = false;
                SpecialCharacterEnabled = false;
                break;
            }
            case EventType.MoreEggs: {
                TripleJump = false;
                SpecialJump = false;
                SoftCurrentyPackMultiplierEnabled = false;
                RevivePackMultiplierEnabled = false;
                MysteryBoxChanceInceasedEnabled = false;
                EggChanceInceasedEnabled = true;
                SpecialCharacterEnabled = false;
                break;
            }
            case EventType.SpecialOferRevive: {
                TripleJump = false;
                SpecialJump = false;
                SoftCurrentyPackMultiplierEnabled = false;
                RevivePackMultiplierEnabled = true;
                MysteryBoxChanceInceasedEnabled = false;
                EggChanceInceasedEnabled = false;
                SpecialCharacterEnabled = false;
                break;
            }
            case EventType.SpecialOferSoftCurrency: {
                TripleJump = false;
                SpecialJump = false;
                SoftCurrentyPackMultiplierEnabled = true;
                RevivePackMultiplierEnabled = false;
                MysteryBoxChanceInceasedEnabled = false;
                EggChanceInceasedEnabled = false;
                SpecialCharacterEnabled = false;
                break;
            }
            case EventType.CollectWord: {
                TripleJump = false;
                SpecialJump = false;
                SoftCurrentyPackMultiplierEnabled = false;
                RevivePackMultiplierEnabled = false;
                MysteryBoxChanceInceasedEnabled = false;
                EggChanceInceasedEnabled = false;
                SpecialCharacterEnabled = false;
                break;
            }
            case EventType.CharacterDay: {
                TripleJump = false;
                SpecialJump = false;
                SoftCurrentyPackMultiplierEnabled = false;
                RevivePackMultiplierEnabled = false;
                MysteryBoxChanceInceasedEnabled = false;
                EggChanceInceasedEnabled = false;
                SpecialCharacterEnabled = true;
                break;
            }
        }

        if (TripleJump) {
            // Raises the jump count to at least 3 and never lowers it: 2 becomes 3, 4 stays 4.
            movementController.MaxJumps = Mathf.Max(movementController.MaxJumps, 3);
        }

        if (SpecialCharacterEnabled) {
            SelectSpecialCharacter();
        }
    }

    /// <summary>
    /// True until UiDisplayed stores today's UTC key; together the two methods limit the UI to once
    /// per UTC day.
    /// </summary>
    public bool CanShowUI() {
        DateTime today = DateTime.UtcNow;
        string key = string.Format("UI{0:00}{1:00}{2:00}", today.Day, today.Month, today.Year);

        return !PlayerPrefs.HasKey(key);
    }

    public void UiDisplayed() {
        DateTime today = DateTime.UtcNow;
        string key = string.Format("UI{0:00}{1:00}{2:00}", today.Day, today.Month, today.Year);

        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same once-per-UTC-day pattern with its own key: GiveLettersPrize records the prize, then
    /// raises AllLettersCollected.
    /// </summary>
    public bool IsLettersPrizeGiven() {
        DateTime today = DateTime.UtcNow;
        string key = string.Format("Letters{0:00}{1:00}{2:00}", today.Day, today.Month, today.Year);

        return PlayerPrefs.HasKey(key);
    }

    public void GiveLettersPrize() {
        DateTime today = DateTime.UtcNow;
        string key = string.Format("Letters{0:00}{1:00}{2:00}", today.Day, today.Month, today.Year);

        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();

        if (AllLettersCollected != null) {
            AllLettersCollected();
        }
    }

    /// <summary>
    /// The first call in a UTC day picks a character at random and stores its name; later calls
    /// that day look it up by that name, so the choice stays fixed for the day. The pick prefers
    /// characters the player does not own and, if all are owned, falls back to ones not equipped.
    /// </summary>
    public void SelectSpecialCharacter() {
        DateTime today = DateTime.UtcNow;
        string key = string.Format("Char{0:00}{1:00}{2:00}", today.Day, today.Month, today.Year);

        if (PlayerPrefs.HasKey(key)) {
            string characterName = PlayerPrefs.GetString(key);
            
            // List.Find gives null when no configured character has the stored name.
            _specialCharacter = _specialCharacters.Find(p => p.Character.name == characterName);
        }
        else {
            List<SpecialCharacter> chatacters = _specialCharacters.FindAll(i => !Singleton<RunnerApp>.Instance.PlayerProfile.IsCharacterOwned(i.Character));

            if (chatacters.Count == 0) {
                chatacters = _specialCharacters.FindAll(i => !Singleton<RunnerApp>.Instance.PlayerProfile.IsCharacterEquipped(i.Character));
            }

            // Integer Random.Range excludes its upper bound, so the index stays within the list.
            _specialCharacter = chatacters[UnityEngine.Random.Range(0, chatacters.Count)];

            PlayerPrefs.SetString(key, _specialCharacter.Character.name);
            PlayerPrefs.Save();
        }
    }

    public CharacterData GetSelectedSpecialCharacter() {
        return _specialCharacter.Character;
    }

    private void ScheduleDailyEventsNotifications() {
    }

    /// <summary>
    /// The value's text goes through bool.Parse, which accepts true or false in any letter case and
    /// throws on other text; a missing key or null dictionary yields the default.
    /// </summary>
    private bool ExtractDictionaryBool(Dictionary<string, object> dictionary, string key, bool defaulValue) {
        bool returnValue = defaulValue;
        object value;

        if (dictionary != null && dictionary.TryGetValue(key, out value)) {
            returnValue = bool.Parse(value.ToString());
        }

        return returnValue;
    }

    /// <summary>
    /// Returns an empty list when the dictionary or key is missing, so Apply then adds no events.
    /// </summary>
    private List<object> ExtractDictionaryList(Dictionary<string, object> dictionary, string key) {
        List<object> returnValue = new List<object>();
        object value;

        if (dictionary != null && dictionary.TryGetValue(key, out value)) {
            returnValue = value as List<object>;
        }

        return returnValue;
    }

    /// <summary>
    /// Inspector entry for a character day: the character asset, a description and the Resources
    /// name of its icon.
    /// </summary>
    [Serializable]
    public class SpecialCharacter {
        [SerializeField]
        private string _description;
        [SerializeField]
        private CharacterData _character;
        [SerializeField]
        private string _imageName;

        public string Description {
            get {
                return _description;
            }
        }

        public CharacterData Character {
            get {
                return _character;
            }
        }

        public string ImageName {
            get {
                return _imageName;
            }
        }
    }
}
