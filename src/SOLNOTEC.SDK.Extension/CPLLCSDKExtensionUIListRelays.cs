/*
 * Keeps a fixed number of relay slots, names the slots from configuration strings or default
 * names, and shows only the named ones as toggle switches, with optional per-relay pages holding a
 * run timer and a sub-list of further switches. The constructor allocates every per-slot array and
 * control. Link wires the control callbacks, establishAttributes adds the config strings and
 * sliders, and retrieveAttributes reads the names into defNames and defIndex and rebuilds the UI.
 * Every command path ends in command, which handles timers and forwards to onCommand, while device
 * reports arrive through setState, which refreshes the UI and raises events. Sub-lists can arrive
 * at any stage, so flags let late ones catch up; runLock guards the timers and subLock the
 * sub-lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNOTEC.Support;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace SOLNOTEC.SDK.Extension
{
    /*
        This module will create a page that has a list of relay-based devices.
        The config point stores the name of each device. If the config point is blank, that device is not shown in the user interface.
        When a named relay changes state a defined event will be raised.

        If a relay has a default name, then when the config point is blank, the default name will be used as the relay's
        name and the relay WILL be included in the user interface.
    */
	public partial class CPLLCSDKExtensionUIListRelays : CPLLCSDKExtensionUIBase
	{
		/// <summary>
		/// cMaximum is the slot count used when the constructor gets a negative number; cLimit caps
		/// any requested count and also spaces the control ids, so relay, lock and button ids stay
		/// in separate blocks.
		/// </summary>
		public const int cMaximum = 48;
		public const int cLimit = 50;
		/// <summary>
		/// These four strings are the command values passed to onCommand and onSubCommand;
		/// cmdUIText maps the on and off values to the configurable CommandOn and CommandOff texts.
		/// </summary>
		public const string cmdOn = "on";
		public const string cmdOff = "off";
		public const string cmdToggle = "toggle";
		public const string cmdCycle = "cycle";

		/// <summary>
		/// Receives the zero-based slot index and one of the cmd strings; it is invoked only for
		/// named slots while the driver is active, or by the run timer when it expires.
		/// </summary>
		public Action<int,string>   onCommand;              // of good value of not blank
        /// <summary>
        /// Receives the slot index, the sub-list position and cmdOn or cmdOff.
        /// </summary>
        public Action<int, int, string> onSubCommand;       // of sub-list item

		private string      item;
		private string      idStem;
        /// <summary>
        /// Cycle actions are added by default; set hasCycle to false before establishActions to
        /// drop them.
        /// </summary>
        private bool        useCycle    = true;
        private bool        isFromDevice;
        private string      commandOn   = "Close";
        private string      commandOff  = "Open";
        private string      stateOn     = "CLOSE";
        private string      stateOff    = "OPEN";
        private string      eventOn     = "Close";
        private string      eventOff    = "Open";
        private string      tileOn      = "Close";
        private bool        useTimer;
        /// <summary>
        /// timerMax bounds the slider range and also caps every run time passed to the timer.
        /// </summary>
        private long        timerMax    = 120;
        private long        timerDefault= 5;
        private bool        useSubItems;
        private int         subMax      = 30;
        private string      subAllOn    = "Close All";
        private string      subAllOff   = "Open All";
        private string      subIconOn   = "Show";
        private string      subIconOff  = "Hide";
        private bool        useAll;

		// control points

		private readonly List<CPLLCSDKExtensionUIToggleSwitch>		tsRelays		= new List<CPLLCSDKExtensionUIToggleSwitch>();
        private readonly List<CPLLCSDKExtensionUIToggleSwitch>      tsLocks         = new List<CPLLCSDKExtensionUIToggleSwitch>();
        private readonly List<CPLLCSDKExtensionUISlider<long>>      numRunTimes     = new List<CPLLCSDKExtensionUISlider<long>>();
		/// <summary>
		/// defNames has one entry per slot after retrieveAttributes, empty for unnamed slots;
		/// defIndex lists the named slots in ascending order, so defNames[defIndex[i]] is the name
		/// shown on tsRelays[i].
		/// </summary>
		private readonly List<string>								defNames		= new List<string>();			// of defined names
		private readonly List<int>									defIndex		= new List<int>();				// of defined indices
		/// <summary>
		/// Fallback names keyed by slot, used by retrieveAttributes only when the config string for
		/// that slot is blank.
		/// </summary>
		private readonly Dictionary<int,string>                     defaultNames    = new Dictionary<int, string>();
        private CPLLCSDKExtensionUIButton                           btAllOn;
        private CPLLCSDKExtensionUIButton                           btAllOff;

        // internal state

        private bool?[]                                 vRelays;
        /// <summary>
        /// Serialises creation and disposal of runTimer entries, which can happen from commands,
        /// state reports and the timer's own expiry callback.
        /// </summary>
        private readonly object                         runLock     = new object();
        private bool[]                                  isAvailable;
        private SOLNOTECTimer[]                            runTimer;
        /// <summary>
        /// Minutes assigned at the last on command or starting toggle, returned by getRunMinutes.
        /// </summary>
        private long[]                                  runTime;

        /// <summary>
        /// Sub-lists are created lazily by setSubItems and keyed by slot index; all access goes
        /// through subLock.
        /// </summary>
        private readonly Dictionary<int,SubLists>       subLists   = new Dictionary<int, SubLists>();
        private readonly object                         subLock     = new object();
        /// <summary>
        /// Remembers the Link testing flag so sub-lists created after Link are linked the same way.
        /// </summary>
        private bool                                    linkTesting;
        /// <summary>
        /// These flags record which setup stages have run, so setSubItems can bring a newly created
        /// or grown sub-list up to the same stage immediately.
        /// </summary>
        private bool                                    isLinked;
        private bool                                    isEstablished;
        private bool                                    isActionsEstablished;

        private string                                  itemName;       // lower-case version of composite item name
        private string                                  itemPage;       // camel-case version of Item name

        /// <summary>
        /// Order of the standard commands for which establishActions builds sequence actions.
        /// </summary>
        private static readonly string[]                allCommands = { cmdOn,cmdOff,cmdToggle,cmdCycle };

        /*
            Specify -1 for number to create the default.
        */
		public CPLLCSDKExtensionUIListRelays(ICPLLCOwner owner,string type,int id,string item,int number = cMaximum)
		{
			// A blank item would leave no name to build itemPage and itemName from, so it is
			// rejected.
			if (string.IsNullOrWhiteSpace(item))
				throw new ArgumentException("invalid item","item");

            setOwner(owner);
            setSettings(owner?.Settings);
            setCodeType(type);
            setCodeId(id);
            // A negative number selects cMaximum, and anything larger than cLimit is cut down: -1
            // gives 48 slots, 60 gives 50 and 0 gives none.
            setCount(number < 0 ? cMaximum : Math.Min(number,cLimit));
			setItem(item.Trim());
            itemPage    = CPLLCSDKUIX.uiRemoveSpaces(Item);

            // itemName is itemPage with only its first character lower-cased, so an itemPage of
            // PoolPumps gives poolPumps; it stems the action, property and config names.
            itemName    = string.Format("{0}{1}",Char.ToLowerInvariant(itemPage[0]),itemPage.Substring(1));
            Prefix      = "cr";
			hasVisible  = false;
			hasEnable   = false;
            
            //
            // allocate state and control points
            //
            
            vRelays             = new bool?[getCount()];
            // Every slot starts available, so the UI shows no Offline text before the first state
            // report.
            isAvailable         = Enumerable.Range(0,getCount()).Select(o => true).ToArray();
            runTimer            = new SOLNOTECTimer[getCount()];
            runTime             = new long[getCount()];

            // The ids for slot index are id+index for the relay switch and the slider and
            // id+cLimit+index for the lock switch; for example, with id 10 the third slot uses 12
            // and 62.
            for(var index = 0; index < getCount(); index++)
            {
                tsRelays.Add(new CPLLCSDKExtensionUIToggleSwitch(owner,Item,id + index + 0,StateOn,StateOff)        { hasSequence = false,hasSave = false });
                tsLocks.Add(new CPLLCSDKExtensionUIToggleSwitch(owner,Item,id + cLimit + index + 0,StateOn,StateOff){ hasSequence = false,hasSave = false });
                numRunTimes.Add(new CPLLCSDKExtensionUISlider<long>(owner,ioLabel(index),id + index + 0,"Minutes")  { hasSequence = false,useGroup = false });
            }

            // The group buttons take the two ids after both 50-wide blocks, id+100 and id+101, and
            // their text uses CommandOn and CommandOff as they stand at construction time.
            btAllOn         = new CPLLCSDKExtensionUIButton(owner,Item,id + cLimit + cLimit + 0,new CPLLCSDKUIXButton { icon   = "Contactor",
                                                                                                                        text   = "All " + CommandOn,
                                                                                                                        uiText = "All " + CommandOn,
            })                                                                                              { hasSequence = false,hasEvent = false };

            btAllOff        = new CPLLCSDKExtensionUIButton(owner,Item,id + cLimit + cLimit + 1,new CPLLCSDKUIXButton { icon   = "Permit",
                                                                                                                        text   = "All " + CommandOff,
                                                                                                                        uiText = "All " + CommandOff,
            })                                                                                              { hasSequence = false,hasEvent = false };
        }

        //
        // public properties
        //

        public string Item
        {
            // The trimmed item text given to the constructor; it is used in labels, action names
            // and control captions.
            get
            {
                return item;
            }
        }

        private void setItem(string value)
        {
            item = value;
        }

        /// <summary>
        /// Number of named relays.
        /// </summary>
        public int Count
        {
            // Counts the named slots only, so it can be less than the allocated slot count; it is
            // 0 until retrieveAttributes has run.
            get
            {
                return defIndex.Count;
            }
        }

        /// <summary>
        /// Simple text name that is used as the attribute and the property name stems.
        /// </summary>
        public string IdStem
        {
            get
            {
                return idStem;
            }
            // When left null, ioText falls back to itemName, so config names keep the item's stem.
            set
            {
                idStem = value;
            }
        }

        /// <summary>
        /// Add the cycle action.
        /// </summary>
        public bool hasCycle
        {
            get
            {
                return useCycle;
            }
            set
            {
                useCycle = value;
            }
        }

        /// <summary>
        /// Do not create or read the config points that hold the names.
        /// </summary>
        public bool fromDevice
        {
            get
            {
                return isFromDevice;
            }
            // Must be set before establishAttributes and retrieveAttributes; when true no config
            // strings are added and only default names can name a slot.
            set
            {
                isFromDevice = value;
            }
        }

        /// <summary>
        /// Add the all-on and all-off actions and controls.
        /// </summary>
        public bool hasAll
        {
            get
            {
                return useAll;
            }
            set
            {
                useAll = value;
            }
        }

        /// <summary>
        /// Support set run time, others actions and controls. 
        /// </summary>
        public bool hasTimer
        {
            get
            {
                return useTimer;
            }
            // Must be set before establishAttributes, establishProperties and establishActions,
            // which add the sliders, lock switches and the minutes argument only when it is true.
            set
            {
                useTimer = value;
            }
        }

        /// <summary>
        /// Timer maximum (minimum always 0).
        /// </summary>
        public long TimerMax
        {
            get
            {
                return timerMax;
            }
            // Read at attribute, property and command time; lowering it later caps new run times
            // but does not rewrite a slider range already established.
            set
            {
                timerMax = value;
            }
        }

        /// <summary>
        /// Default timer minutes.
        /// </summary>
        public long TimerDefault
        {
            get
            {
                return timerDefault;
            }
            set
            {
                timerDefault = value;
            }
        }

        /// <summary>
        /// Command for on.
        /// </summary>
        public string CommandOn
        {
            get
            {
                return commandOn;
            }
            set
            {
                commandOn = value;
            }
        }

        public string CommandOff
        {
            get
            {
                return commandOff;
            }
            set
            {
                commandOff = value;
            }
        }

        /// <summary>
        /// State for on. Often would be OPEN or CLOSED.
        /// </summary>
        public string StateOn
        {
            get
            {
                return stateOn;
            }
            set
            {
                stateOn = value;
            }
        }

        public string StateOff
        {
            get
            {
                return stateOff;
            }
            set
            {
                stateOff = value;
            }
        }

        /// <summary>
        /// Often would be OPEN or CLOSE
        /// </summary>
        public string EventOn
        {
            get
            {
                return eventOn;
            }
            set
            {
                eventOn = value;
            }
        }

        public String EventOff
        {
            get
            {
                return eventOff;
            }
            set
            {
                eventOff = value;
            }
        }

        /// <summary>
        /// Text shown after the count of sub-items that are on.
        /// </summary>
        public string TileOn
        {
            get
            {
                return tileOn;
            }
            set
            {
                tileOn = value;
            }
        }

        /// <summary>
        /// Support sub-lists of items on the relay pages.
        /// </summary>
        public bool hasSubItems
        {
            get
            {
                return useSubItems;
            }
            // Must be true before setSubItems is called, otherwise that call returns false and no
            // sub-list is created.
            set
            {
                useSubItems     = value;
            }
        }

        /// <summary>
        /// Maximum sublist items.
        /// </summary>
        public int SubMax
        {
            get
            {
                return subMax;
            }
            set
            {
                subMax = value;
            }
        }

        /// <summary>
        /// Usually overridden if not Close All.
        /// </summary>
        public string SubAllOn
        {
            get
            {
                return subAllOn;
            }
            set
            {
                subAllOn = value;
            }
        }

        /// <summary>
        /// Usually overridden if not Open All.
        /// </summary>
        public string SubAllOff
        {
            get
            {
                return subAllOff;
            }
            set
            {
                subAllOff = value;
            }
        }

        public string SubIconOn
        {
            get
            {
                return subIconOn;
            }
            set
            {
                subIconOn = value;
            }
        }

        public string SubIconOff
        {
            get
            {
                return subIconOff;
            }
            set
            {
                subIconOff = value;
            }
        }

        //
        // public internal name suffixes (for scripting)
        //

        /// <summary>
        /// Returns the internal name for the attribute/property to hold the configuration item name for an indexed list item.
        /// E.g. relay1 would hold the name of the first device, such as "Garage" or "Shutters",
        /// which will cause the respective device to appear on the user interface and to call the respective action.
        /// </summary>
        public string ioText(int index)
        {
            // For example, with IdStem null and itemName poolPumps, index 0 gives poolPumps1, the
            // config string that holds the first slot's name.
            return string.Format("{0}{1}",IdStem ?? itemName,index + 1);
        }

        /// <summary>
        /// Returns the label for an indexed list item.
        /// The label starts with the list name followed by a space then an index.
        /// </summary>
        public string ioLabel(int index)
        {
            // The index is shown one-based, so index 0 with Item "Pool Pumps" gives "Pool Pumps
            // 1".
            return string.Format("{0} {1}",Item,index + 1);
        }

        /// <summary>
        /// Return the property name to hold the array of relay initial values.
        /// </summary>
        public string prValues
        {
            get
            {
                // This property carries the current names as the available values for the key
                // argument of every per-relay action; retrieveAttributes replaces it each time.
                return itemName + "Values";
            }
        }

        public string prMinutes
        {
            get
            {
                // Range property for the minutes argument of the on action, 0 to TimerMax.
                return itemName + "Minutes";
            }
        }

        public string caCommand(string command)
        {
            // Capitalises the first letter of the command and appends it, so cmdOn with itemName
            // poolPumps gives poolPumpsOn; the command must be non-empty.
            return string.Format("{0}{1}{2}",itemName,Char.ToUpperInvariant(command[0]),command.Substring(1));
        }

        public string caName(string command)
        {
            // Display name of the action, for example Item plus Close for cmdOn when CommandOn is
            // left at Close.
            return Item + " " + cmdUIText(command);
        }

        public string caAll(string command)
        {
            // Builds names such as poolPumpsAllOn for the all-on action.
            return string.Format("{0}All{1}{2}",itemName,Char.ToUpperInvariant(command[0]),command.Substring(1));
        }

        #region Setup Methods

        public string uiPage(int index)
        {
            // Page key for slot index, one-based, for example PoolPumps3 for index 2; used for
            // navigation, page creation and the page subtitle property.
            return string.Format("{0}{1}",itemPage,index + 1);
        }

        private bool hasPages()
        {
            // Per-relay pages exist only when there is something to put on them, either a timer or
            // a sub-list.
            return hasTimer || hasSubItems;
        }

        private string cmdIOName(int index)
        {
            // Per-slot property name built from Prefix, the code id and the one-based slot, for
            // example cr71 for code id 7 and index 0.
            return string.Format("{0}{1}{2}",Prefix,getCodeId(),index + 1);
        }

        /// <summary>
        /// Event ids are crN for on and coN for off, with N the one-based slot.
        /// </summary>
        private static string eventOnName(int index)
        {
            return String.Format("cr{0}",index + 1);
        }

        private static string eventOffName(int index)
        {
            return String.Format("co{0}",index + 1);
        }

        private string cmdUIText(string value)
        {
            // on and off use the configurable texts, while other commands are just capitalised, so
            // toggle becomes Toggle.
            if(value == cmdOn)
                return CommandOn;
            if(value == cmdOff)
                return CommandOff;
            return string.Format("{0}{1}",Char.ToUpperInvariant(value[0]),value.Substring(1));
        }

        #endregion

        public override void Dispose()
        {
            onConsole?.Invoke(Id + ": " + codeTypeToName() + ": Dispose");

            // Timers are stopped first so none can fire into controls that are being disposed.
            for(var index = 0; index < getCount(); index++)
                stopTimer(index);

            foreach(var ts in tsRelays)
                ts.Dispose();

            foreach(var ts in tsLocks)
                ts.Dispose();

            foreach(var num in numRunTimes)
                num.Dispose();

            btAllOn.Dispose();
            btAllOff.Dispose();

            // Sub-list controls are disposed under subLock so a concurrent setSubItems cannot add
            // to the lists while they are enumerated.
            lock(subLock)
                foreach(var sl in subLists.Values)
                {
                    foreach(var ci in sl.subRelays)
                        ci.Dispose();

                    sl.btAllOn.Dispose();
                    sl.btAllOff.Dispose();
                }
        }

        public override void Link(bool isTesting = false)
        {
            onConsole?.Invoke(string.Format("{0}: Link: {1} isTesting {2}",Id,codeTypeToName(),isTesting));

            base.Link(isTesting);

            for(var index = 0; index < getCount(); index++)
            {
                // Fresh copies per iteration are needed because a lambda capturing the for
                // variable itself would see its final value.
                var position                        = index;
                var relay                           = index;

                tsRelays[index].onConsole			= consoleWrite;
                tsRelays[index].onException			= onException;
                // The relay switch reports its display position, which UICommand maps through
                // defIndex to a slot.
                tsRelays[index].onValueChanged		= value => UICommand(position,value);
                tsRelays[index].OnText              = StateOn;
                tsRelays[index].OffText             = StateOff;
                tsRelays[index].Link(isTesting);

                tsLocks[index].onConsole			= consoleWrite;
                tsLocks[index].onException			= onException;
                // The lock switch sits on a slot's own page, so it already uses the slot index and
                // calls command directly.
                tsLocks[index].onValueChanged		= value => command(relay,value ? cmdOn : cmdOff);
                tsLocks[index].OnText               = StateOn;
                tsLocks[index].OffText              = StateOff;
                tsLocks[index].Link(isTesting);

                numRunTimes[index].onConsole		= consoleWrite;
                numRunTimes[index].onException		= onException;
                numRunTimes[index].Link(isTesting);
            }
                
            btAllOn.onConsole                   = consoleWrite;
            btAllOn.onException                 = onException;
            btAllOn.onButtonPressed             = groupOnButtonPressed;
            btAllOn.Link(isTesting);

            btAllOff.onConsole                  = consoleWrite;
            btAllOff.onException                = onException;
            btAllOff.onButtonPressed            = groupOffButtonPressed;
            btAllOff.Link(isTesting);

            // Recorded before the sub-lists are linked so setSubItems calls made after Link link
            // new switches immediately with the same flag.
            linkTesting                         = isTesting;
            isLinked                            = true;

            // Catches up sub-lists that setSubItems created before Link ran.
            lock(subLock)
                foreach(var kvp in subLists)
                    initLinkSubList(kvp.Key,kvp.Value,0);
        }

        /// <summary>
        /// Links sub-list controls from position start onward; start 0 also wires the two group
        /// buttons, while a larger start only wires switches just appended.
        /// </summary>
        private void initLinkSubList(int relay,SubLists sl,int start)
        {
            onConsole?.Invoke(string.Format("{0}: InitLinkSubList: {1} relay {2} start {3} Count {4}",Id,codeTypeToName(),relay,start,sl.subRelays.Count));

            if(start == 0)
            {
                sl.btAllOn.onConsole        = consoleWrite;
                sl.btAllOn.onException      = onException;
                // The loop bound is read at press time, so the group buttons also cover items
                // added after linking.
                sl.btAllOn.onButtonPressed  = () => { for(var sub = 0; sub < subCount(relay); sub++) subClicked(relay,sub,true); };
                sl.btAllOn.Link(linkTesting);

                sl.btAllOff.onConsole       = consoleWrite;
                sl.btAllOff.onException     = onException;
                sl.btAllOff.onButtonPressed = () => { for(var sub = 0; sub < subCount(relay); sub++) subClicked(relay,sub,false); };
                sl.btAllOff.Link(linkTesting);
            }

            for(var sub = start; sub < sl.subRelays.Count; sub++)
            {
                var position               = sub;
                var csub                   = sl.subRelays[position];
                
                csub.onConsole             = consoleWrite;
                csub.onException           = onException;
                // position is a per-iteration copy, so each switch reports its own sub-list
                // position.
                csub.onValueChanged        = value => subClicked(relay,position,value);
                csub.OnText                = StateOn;
                csub.OffText               = StateOff;
                csub.Link(linkTesting);
            }
        }

        /// <summary>
        /// Returns the slot index, not the display position, of the first named slot whose name
        /// matches the trimmed input ignoring case; blank input or no match gives -1.
        /// </summary>
        public int find(string name)
        {
            if(string.IsNullOrWhiteSpace(name))
                return -1;

            foreach(var index in defIndex)
                if(string.Equals(defNames[index],name.Trim(),StringComparison.OrdinalIgnoreCase))
                    return index;
            return -1;
        }

        /// <summary>
        /// Return true if the item at index is named.
        /// </summary>
        /// <param name="index">zero-based relay index</param>
        public bool isNamed(int index)
        {
            // False for every index until retrieveAttributes has filled defNames, and false for
            // slots whose name resolved to empty.
            return index >= 0 && index < defNames.Count && defNames[index] != string.Empty;
        }

        /// <summary>
        /// Return the name for the indexed relay.
        /// </summary>
        public string getName(int index)
        {
            if(index < 0 || index >= defNames.Count)
                return string.Empty;

            return defNames[index];
        }

        /// <summary>
        /// Return the on state for the indexed relay.
        /// </summary>
        public bool isOn(int index)
        {
            // An unknown (null) state counts as off.
            return index >= 0 && index < getCount() && (vRelays[index] == true);
        }

        /// <summary>
        /// Return the configured minutes for the indexed relay.
        /// </summary>
        public long getMinutes(int index)
        {
            if(index < 0 || index >= getCount())
                return 0;

            // The configured slider minutes, which command uses when an on command carries no
            // minutes of its own.
            return numRunTimes[index].Value;
        }

        /// <summary>
        /// Return the running time for the indexed relay.
        /// </summary>
        public long getRunMinutes(int index)
        {
            if(index < 0 || index >= getCount())
                return 0;

            return runTime[index];
        }

        public void setDefaultName(int index,string name)
        {
            onConsole?.Invoke(string.Format("{0}: SetDefaultName: {1} index {2} name {3}",Id,codeTypeToName(),index,name));

            // Out-of-range indexes and blank names are ignored; a stored name takes effect at the
            // next retrieveAttributes.
            if(index < 0 || index >= getCount() || string.IsNullOrWhiteSpace(name))
                return;

            defaultNames[index] = name.Trim();
        }

        public void clearDefaultNames()
        {
            onConsole?.Invoke(Id + ": " + codeTypeToName() + ": ClearDefaultNames");
            defaultNames.Clear();
        }

        public int countOn()
        {
            // Counts only named slots that are both reported on and available; unknown or offline
            // slots are not counted.
            return defIndex.Count(o => vRelays[o] == true && isAvailable[o]);
        }

        /// <summary>
        /// Replaces the sub-list of slot index with the given names and returns true when something
        /// changed; it returns false when sub-items are disabled, the index is out of range or the
        /// trimmed names equal the current ones.
        /// </summary>
        public bool setSubItems(int index,IList<string> names)
        {
            onConsole?.Invoke(String.Format("{0}: SetSubItems: {1} index {2} items {3}",Id,codeTypeToName(),index,names?.Count));

            if(!hasSubItems || index < 0 || index >= getCount())
                return false;

            // The item count is clamped to 0..cLimit, so SubMax 30 with 40 names keeps the first
            // 30, and the cap keeps sub-switch ids within their 50-wide block.
            var max         = Math.Max(0,Math.Min(SubMax,cLimit));
            var sl          = (names ?? new List<string>()).Take(max).Select(o => o.Trim()).ToList();

            SubLists b;
            var count       = 0;

            lock(subLock)
            {
                // The first call for a slot creates the entry and brings its buttons up to
                // whatever setup stage has already run, even if the names then turn out unchanged;
                // an empty first list creates the entry and returns false.
                if(!subLists.TryGetValue(index,out b))
                {
                    // Group buttons use code id + 4000 + 2*index and the next id, for example 4004
                    // and 4005 past the code id for slot 2.
                    var sub     = getCodeId() + 4000 + index * 2;

                    b                   = new SubLists
                    {
                        btAllOn         = new CPLLCSDKExtensionUIButton(getOwner(),Item,sub + 0,new CPLLCSDKUIXButton { icon   = SubIconOn,
                                                                                                                    text   = "All " + CommandOn,
                                                                                                                    uiText = SubAllOn,
                        })                                                                                      { hasSequence = false,hasEvent = false },

                        btAllOff        = new CPLLCSDKExtensionUIButton(getOwner(),Item,sub + 1,new CPLLCSDKUIXButton{   icon    = SubIconOff,
                                                                                                                    text    = "All " + CommandOff,
                                                                                                                    uiText  = SubAllOff,
                        })                                                                                      { hasSequence = false,hasEvent = false },
                    };

                    subLists[index]     = b;

                    if(isLinked)
                        initLinkSubList(index,b,0);

                    if(isEstablished)
                        establishPropertiesSubLinks(b,0);

                    if(isActionsEstablished)
                        establishActionSubLinks(b,0);
                }

                if(b.names.SequenceEqual(sl))
                    return false;

                count               = b.subRelays.Count;

                // Switches only ever grow; sub-switch ids are code id + 1000 + index*50 +
                // position, so slot 2 position 3 is code id + 1103.
                while(b.subRelays.Count < sl.Count)
                    b.subRelays.Add(new CPLLCSDKExtensionUIToggleSwitch(getOwner(),Item,getCodeId() + 1000 + index * cLimit + b.subRelays.Count,StateOn,StateOff) { hasSequence = false,hasSave = false });

                // Only the newly appended switches are linked and established, starting at the
                // previous count.
                if(b.subRelays.Count > count)
                {
                    if(isLinked)
                        initLinkSubList(index,b,count);

                    if(isEstablished)
                        establishPropertiesSubLinks(b,count);

                    if(isActionsEstablished)
                        establishActionSubLinks(b,count);
                }

                b.names.Clear();
                b.names.AddRange(sl);

                // States are padded with null (unknown) and availability with true for new
                // positions, and trimmed when the list shrinks, while retained positions keep
                // their previous state even if their names changed.
                while(b.vRelays.Count < sl.Count)
                    b.vRelays.Add(null);

                while(b.vAvails.Count < sl.Count)
                    b.vAvails.Add(true);

                if(b.vRelays.Count > sl.Count)
                    b.vRelays.RemoveRange(sl.Count,b.vRelays.Count - sl.Count);

                if(b.vAvails.Count > sl.Count)
                    b.vAvails.RemoveRange(sl.Count,b.vAvails.Count - sl.Count);
            }

            // Refreshed outside subLock because initializeUISubItems takes the lock itself; before
            // the owner is initialized, initializeUI does this later.
            if(getOwner().isInitialized)
                initializeUISubItems(index);

            return true;
        }

        public int subCount(int index)
        {
            lock(subLock)
            {
                SubLists b;
                // 0 when the slot has no sub-list.
                return subLists.TryGetValue(index,out b) ? b.itemCount() : 0;
            }
        }

        public void setSubState(int index,int sub,bool on,bool available = true)
        {
            onConsole?.Invoke(String.Format("{0}: SetSubState: {1} index {2} sub {3} on {4} available {5}",Id,codeTypeToName(),index,sub,on,available));

            lock(subLock)
            {
                SubLists b;
                // Unknown slots or positions outside the current list are ignored.
                if(!subLists.TryGetValue(index,out b) || sub < 0 || sub >= b.itemCount())
                    return;

                b.vRelays[sub]  = on;
                b.vAvails[sub]  = available;

                updateUISubItem(b,sub);
            }

            // The relay page subtitle shows the on count of the sub-list, so it is refreshed after
            // any sub-item change.
            if(isNamed(index))
                updateUITileLock(index);
        }

        private void establishActionSubLinks(SubLists b,int start)
        {
            onConsole?.Invoke(string.Format("{0}: EstablishSubLinks: {1} start {2} Count {3}",Id,codeTypeToName(),start,b.subRelays.Count));

            // As in initLinkSubList, start 0 means a new entry whose group buttons also need their
            // actions.
            if(start == 0)
            {
                b.btAllOn.establishActions();
                b.btAllOff.establishActions();
            }

            for(var sub = start; sub < b.subRelays.Count; sub++)
                b.subRelays[sub].establishActions();
        }

        private void subClicked(int index,int sub,bool on)
        {
            onConsole?.Invoke(string.Format("{0}: SubClicked: {1} index {2} sub {3} on {4} isActive {5}",Id,codeTypeToName(),index,sub,on,isActive));

            // Clicks are dropped while inactive, for unnamed slots, or for positions no longer in
            // the list.
            if(!isActive || !isNamed(index) || sub < 0 || sub >= subCount(index))
                return;

            onSubCommand?.Invoke(index,sub,on ? cmdOn : cmdOff);
        }

        private static void updateUISubItem(SubLists b,int sub)
        {
            var csub    = b.subRelays[sub];
            csub.setLabel(b.names[sub]);
            // An unknown state is drawn as off.
            csub.setValue(b.vRelays[sub] ?? false);

            // Offline wins over everything; an unknown state clears the secondary text, and a
            // known available state leaves it as it was.
            if(b.vAvails[sub] == false)
                csub.setSecondary("Offline");
            else if(b.vRelays[sub] == null)
                csub.setSecondary(string.Empty);
        }

        private void initializeUISubItems(int index)
        {
            onConsole?.Invoke(string.Format("{0}: InitializeUISubItems: {1} index {2}",Id,codeTypeToName(),index));

            lock(subLock)
            {
                SubLists b;
                if(!subLists.TryGetValue(index,out b))
                    return;

                for(var sub = 0; sub < b.itemCount(); sub++)
                {
                    // Each switch is initialized with its current name and then redrawn from the
                    // stored state.
                    b.subRelays[sub].initializeUI(b.names[sub]);
                    updateUISubItem(b,sub);
                }

                b.btAllOn.initializeUI();
                b.btAllOff.initializeUI();
            }
        }

        private string createUIPageSublist(int index,int indent)
        {
            onConsole?.Invoke(string.Format("{0}: CreateUIPageSublist: {1} index {2}",Id,codeTypeToName(),index));

            lock(subLock)
            {
                SubLists b;
                // An empty string means the page gets no sub-list section at all.
                if(!subLists.TryGetValue(index,out b) || b.itemCount() == 0)
                    return string.Empty;

                var category  = CPLLCSDKUIX.uiButtonGroupBegin(indent) + b.btAllOn.createUI(indent + 3) + b.btAllOff.createUI(indent + 3) + CPLLCSDKUIX.uiButtonGroupEnd(indent);

                // A single sub-item is emitted without a control group, while two or more are
                // wrapped in one at three extra indent.
                if(b.itemCount() == 1)
                    return category + b.subRelays[0].createUI(indent);
            
                category += CPLLCSDKUIX.uiControlGroupBegin(indent);
                for(var sub = 0; sub < b.itemCount(); sub++)
                    category += b.subRelays[sub].createUI(indent + 3);

                return category + CPLLCSDKUIX.uiControlGroupEnd(indent);
            }
        }

        private string updateUITileSub(int index)
        {
            lock(subLock)
            {
                SubLists b;
                if(!subLists.TryGetValue(index,out b) || b.itemCount() == 0)
                    return null;

                // For example, 3 of 5 items on with TileOn Close gives "3 Of 5 Close"; null tells
                // updateUITileLock to keep the plain state text.
                return string.Format("{0} Of {1} {2}",b.vRelays.Count(o => o == true),b.itemCount(),TileOn);
            }
        }

        public override void establishAttributes()
        {
            onConsole?.Invoke(string.Format("{0}: EstablishAttributes: {1} Count {2} hasTimer {3}",Id,codeTypeToName(),getCount(),hasTimer));

            // One config string per slot, empty by default, is what lets an installer name, and so
            // show, a slot.
            if(!fromDevice)
                for(var index = 0; index < getCount(); index++)
                    getOwner().Configuration.addString(ioText(index),ioLabel(index),"Device",string.Empty,false,false);

            if(!hasTimer)
                return;

            foreach(var num in numRunTimes)
            {
                num.Label = "Minutes";
                num.setRange(0,TimerMax,1);
                // The default is clamped into the slider range: 5 with max 120 stays 5, 200
                // becomes 120 and -3 becomes 0.
                num.establishAttributes(Math.Max(0,Math.Min(TimerDefault,TimerMax)));
            }
        }

        /// <summary>
        /// Rebuilds the naming from scratch, so it can be run again after configuration changes; it
        /// ends by redrawing the UI.
        /// </summary>
        public override void retrieveAttributes()
        {
            onConsole?.Invoke(Id + ": " + codeTypeToName() + ": RetrieveAttributes");

            defNames.Clear();
            defIndex.Clear();

            var valueRange  = new List<DriverEntityAvailableValue>();

            for(var index = 0; index < getCount(); index++)
            {
                string name;
                // Names are trimmed, so a whitespace-only config value counts as blank and falls
                // back to any default name.
                if(!fromDevice)
                    name            = getOwner().Configuration.getString(ioText(index))?.Trim() ?? string.Empty;
                else
                    name            = string.Empty;

                string defName;
                if(name == string.Empty && defaultNames.TryGetValue(index,out defName))
                    name        = defName;

                // defNames gets exactly one entry per slot, which keeps it indexable by slot
                // number.
                defNames.Add(name);

                if(hasTimer)
                    numRunTimes[index].retrieveAttributes();

                // A slot that lost its name has its timer stopped so it cannot later send an off
                // for an unnamed slot.
                if(name == string.Empty)
                    stopTimer(index);
                else
                {
                    // For example, names Gate, blank, Pump, blank give defIndex [0, 2], so display
                    // switches 0 and 1 show Gate and Pump.
                    defIndex.Add(index);
                    valueRange.Add(CPLLCIO.CreateAvailableValue(name,name));
                }
            }

            // Display switch i navigates to the page of its slot, defIndex[i]; spare switches, or
            // all switches when there are no pages, get null.
            for(var index = 0; index < tsRelays.Count; index++)
                tsRelays[index].Navigation = hasPages() && index < defIndex.Count ? uiPage(defIndex[index]) : null;

            // The values property is removed and re-added so action key choices follow the current
            // names.
            removeProperty(prValues);
            addProperty<IEnumerable<DriverEntityAvailableValue>>(prValues,null,null).Value = valueRange;

            initializeUI();
        }

        public override void establishProperties()
        {
            onConsole?.Invoke(string.Format("{0}: EstablishProperties: {1} hasTimer {2} hasAll {3} hasSubItems {4}",Id,codeTypeToName(),hasTimer,hasAll,hasSubItems));
            
            // Properties are added for every allocated switch, named or not, so renaming later
            // needs no new properties.
            foreach(var ts in tsRelays)
                ts.establishProperties();

            if(hasTimer)
            {
                addProperty<DriverEntityValueRange>(prMinutes,null,null).Value = new DriverEntityValueRange(0,TimerMax,1);

                for(var index = 0; index < getCount(); index++)
                {
                    tsLocks[index].establishProperties();
                    numRunTimes[index].establishProperties();
                }
            }

            if(hasPages())
                for(var index = 0; index < getCount(); index++)
                {
                    // Per-slot name and page subtitle properties exist for every slot whenever
                    // pages are enabled; initializeUI and updateUITileLock fill them.
                    addProperty<string>(cmdIOName(index),null,null);
                    addProperty<string>(CPLLCSDKUIX.uiPageSubTitle(uiPage(index)),null,null);
                }

            if(hasAll)
            {
                btAllOn.establishProperties();
                btAllOff.establishProperties();
            }

            // Set before catching up existing sub-lists so that lists created from now on are
            // established by setSubItems itself.
            isEstablished           = true;

            lock(subLock)
                foreach(var b in subLists.Values)
                    establishPropertiesSubLinks(b,0);
        }

        private void establishPropertiesSubLinks(SubLists b,int start)
        {
            onConsole?.Invoke(string.Format("{0}: EstablishPropertiesSubLinks: {1} start {2} Count {3}",Id,codeTypeToName(),start,b.subRelays.Count));

            if(start == 0)
            {
                b.btAllOn.establishProperties();
                b.btAllOff.establishProperties();
            }

            for(var sub = start; sub < b.subRelays.Count; sub++)
                b.subRelays[sub].establishProperties();
        }

        public override void establishActions()
        {
            onConsole?.Invoke(string.Format("{0}: EstablishActions: {1} Count {2}",Id,codeTypeToName(),Count));

            foreach(var ts in tsRelays)
                ts.establishActions();

            if(hasTimer)
            {
                for(var index = 0; index < getCount(); index++)
                {
                    tsLocks[index].establishActions();
                    numRunTimes[index].establishActions();
                }
            }

            if(hasAll)
            {
                btAllOn.establishActions();
                btAllOff.establishActions();
            }

            isActionsEstablished    = true;

            lock(subLock)
                foreach(var b in subLists.Values)
                    establishActionSubLinks(b,0);

            //
            // base options
            //

            foreach(var command in allCommands)
            {
                // Every standard action is removed first, so re-running this after a rename or
                // option change rebuilds the set and drops actions that no longer apply.
                removeAction(caCommand(command));

                if(Count == 0)
                    continue;

                if(command == cmdCycle && !hasCycle)
                    continue;

                // With a timer, the on action takes both a name key from prValues and a minutes
                // argument ranged by prMinutes; other actions take only the key and pass -1
                // minutes.
                if(command == cmdOn && hasTimer)
                    addSequenceAction(caCommand(command),caName(command),itemName,"Minutes/",(string key,long minutes) => actionBase(command,key,minutes),-1,prValues,prMinutes);
                else
                    addSequenceAction(caCommand(command),caName(command),itemName,(string key) => actionBase(command,key,-1),null,null,prValues);
            }

            removeAction(caAll(cmdOn));
            removeAction(caAll(cmdOff));

            // All actions are added only when there is at least one named slot to act on.
            if(hasAll && Count > 0)
            {
                addSequenceAction(caAll(cmdOn), Item + " All " + CommandOn, allOn);
                addSequenceAction(caAll(cmdOff),Item + " All " + CommandOff,allOff);
            }
        }

        private void UICommand(int index,bool newValue)
        {
            onConsole?.Invoke(String.Format("{0}: UICommand: {1} index {2} newValue {3} isActive {4}",Id,codeTypeToName(),index,newValue,isActive));

            // index is a display position; positions beyond the named count are ignored.
            if(index < 0 || index >= defIndex.Count)
                return;

            command(defIndex[index],newValue ? cmdOn : cmdOff);
        }

        private void actionBase(string cmd,string key,long minutes)
        {
            onConsole?.Invoke(String.Format("{0}: ActionBase: {1} command {2} key {3} minutes {4}",Id,codeTypeToName(),cmd,key,minutes));

            var found   = find(key);
            if(found == -1)
                return;

            // Zero or negative minutes become -1, so command falls back to the slot's slider
            // value.
            command(found,cmd,minutes > 0 ? minutes : -1);
        }

        /// <summary>
        /// Issue the command to all named relays. This covers all commands with a message and action.
        /// </summary>
        public void commandAll(string cmd)
        {
            onConsole?.Invoke(string.Format("{0}: CommandAll: {1} cmd {2} isActive {3}",Id,codeTypeToName(),cmd,isActive));

            // Iterates a copy of defIndex so it cannot be disturbed if the list is rebuilt during
            // a callback.
            foreach(var index in defIndex.ToList())
                command(index,cmd);
        }
        
        public void command(int index,string cmd,long minutes = -1)
        {
            onConsole?.Invoke(string.Format("{0}: command:Command {1} index {2} cmd '{3}' minutes {4} isActive {5}",Id,codeTypeToName(),index,cmd,minutes,isActive));

            // All commands, including UI clicks and actions, are dropped while inactive or for
            // unnamed slots.
            if(!isActive || !isNamed(index))
                return;

            if(hasTimer)
            {
                // An on, or a toggle from a state not known to be on (off or unknown), starts the
                // run timer; off and a toggle from on stop it, while cycle leaves it alone.
                if(cmd == cmdOn || (cmd == cmdToggle && !(vRelays[index] == true)))
                {
                    // Explicit minutes win over the slider and both are capped: -1 with slider 10
                    // gives 10, and 500 with TimerMax 120 gives 120; a result of 0 starts no
                    // timer.
                    runTime[index]  = Math.Min(minutes < 0 ? getMinutes(index) : minutes,TimerMax);
                    startTimer(index,runTime[index]);
                }
                else if(cmd != cmdCycle)
                    stopTimer(index);
            }

            // The command is forwarded whether or not a timer was touched.
            onCommand?.Invoke(index,cmd);
        }
        
        private void startTimer(int index,long minutes)
        {
            onConsole?.Invoke(string.Format("{0}: StartTimer: {1} index {2} minutes {3}",Id,codeTypeToName(),index,minutes));

            // Any previous timer for the slot is cleared first, so at most one runs per slot.
            stopTimer(index);

            if(minutes <= 0)
                return;

            lock(runLock)
            {
                // The delay passed is minutes times 60, so 5 minutes gives 300.
                runTimer[index] = new SOLNOTECTimer(() => timerRunFinished(index),Math.Min(minutes,TimerMax) * 60,false,false);
            }
        }

        private void stopTimer(int index)
        {
            onConsole?.Invoke(string.Format("{0}: StopTimer: {1} index {2}",Id,codeTypeToName(),index));

            lock(runLock)
            {
                // Safe to call when no timer is running for the slot.
                runTimer[index]?.Dispose();
                runTimer[index] = null;
            }
        }

        private void timerRunFinished(int index)
        {
            onConsole?.Invoke(string.Format("{0}: TimerRunFinished: {1} index {2}",Id,codeTypeToName(),index));

            try
            {
                // The expired timer is disposed here, from within its own callback.
                stopTimer(index);
    
                // The off goes straight to onCommand rather than through command, so it skips the
                // isActive check and the timer handling.
                if(isNamed(index))
                    onCommand?.Invoke(index,cmdOff);            // Off here doesn't raise the event, which happens when it turns off for real
            }
            catch(Exception ee)
            {
                onException?.Invoke(Id + ": " + codeTypeToName() + ": Exception",ee);
            }
        }

        private string eventLabel(int index,string name)
        {
            // For example, name Gate with EventOn Close gives "Gate Close"; when the settings ask
            // for item events, the text is passed through friendlyName with Item.
            var activity    = defNames[index] + " " + name;

            if(getSettings() == null || !getSettings().eventItem)
                return activity;

            return friendlyName(Item,activity);
        }

        public override void establishEvents()
        {
            onConsole?.Invoke(string.Format("{0}: EstablishEvents: {1} Count {2}",Id,codeTypeToName(),Count));
            
            for(var index = 0; index < getCount(); index++)
            {
                // Both events are removed for every slot first, so slots that lost their name also
                // lose their events.
                removeEvent(eventOnName(index));
                removeEvent(eventOffName(index));

                if(!isNamed(index))
                    continue;

                addEvent(eventOnName(index),eventLabel(index,EventOn));
                addEvent(eventOffName(index),eventLabel(index,EventOff));
            }
        }

        public override string createUI(int indent = 12)
        {
            onConsole?.Invoke(string.Format("{0}: CreateUI: {1} indent {2} Count {3}",Id,codeTypeToName(),indent,Count));

            // The group buttons are shown only when enabled and at least one slot is named.
            var category    = hasAll && Count > 0 ? CPLLCSDKUIX.uiButtonGroupBegin(indent) + btAllOn.createUI(indent + 3) + btAllOff.createUI(indent + 3) + CPLLCSDKUIX.uiButtonGroupEnd(indent) : string.Empty;

            // With one named slot, its switch is emitted without a control group; with none, only
            // the button group, if any, remains.
            if(Count < 2)
                return category + (Count == 1 ? tsRelays[0].createUI(indent) : string.Empty);

            var contents    = string.Empty;

            // Only the first Count switches carry names, since tsRelays is filled in defIndex
            // order.
            for(var index = 0;index < Count;index++)
                contents  += tsRelays[index].createUI(indent + 3);

            return category + CPLLCSDKUIX.uiControlGroupBegin(indent) + contents + CPLLCSDKUIX.uiControlGroupEnd(indent);
        }
        
        public string createPages()
        {
            onConsole?.Invoke(string.Format("{0}: CreatePages: {1} hasTimer {2} hasMaintenance {3} Count {4}",Id,codeTypeToName(),hasTimer,hasSubItems,Count));

            if(!hasPages())
                return string.Empty;

            var content     = string.Empty;
            
            // One page per named slot, keyed by uiPage of the slot so it matches the navigation
            // set in retrieveAttributes.
            foreach(var index in defIndex)
            {
                content        += CPLLCSDKUIX.uiPageBegin(uiPage(index),"Contactors " + cmdIOName(index),null);

                if(hasTimer)
                    content    +=      CPLLCSDKUIX.uiControlGroupBegin(12) + tsLocks[index].createUI(15) + numRunTimes[index].createUI(15) + CPLLCSDKUIX.uiControlGroupEnd(12);
                
                if(hasSubItems)
                    content    +=      createUIPageSublist(index,12);

                content        += CPLLCSDKUIX.uiPageEnd();
            }

            return content;
        }

        public string createAlerts(int indent = 6)
        {
            onConsole?.Invoke(string.Format("{0}: CreateAlerts: {1} indent {2}",Id,codeTypeToName(),indent));
            return string.Empty;
        }

        public override void initializeUI()
        {
            onConsole?.Invoke(Id + ": " + codeTypeToName() + ": InitializeUI");

            // Display switches are filled in defIndex order, each from the name of the slot it
            // represents.
            for(var index = 0; index < defIndex.Count; index++)
            {
                tsRelays[index].initializeUI(defNames[defIndex[index]]);
                updateUIRelay(index);
            }

            // Page controls, however, are indexed by slot, and the per-slot name property is set
            // for each named slot.
            if(hasPages())
                foreach(var index in defIndex)
                {
                    if(hasTimer)
                    {
                        tsLocks[index].initializeUI(defNames[index]);
                        numRunTimes[index].initializeUI();
                    }

                    if(hasSubItems)
                        initializeUISubItems(index);

                    setProperty(cmdIOName(index),defNames[index]);
                    updateUITileLock(index);
                }

            if(hasAll)
            {
                btAllOn.initializeUI();
                btAllOff.initializeUI();
            }
        }

        /// <summary>
        /// Stores a state reported for any slot, named or not; reports outside the slot range are
        /// ignored.
        /// </summary>
        public void setState(int index, bool on, bool available = true)
        {
            onConsole?.Invoke(String.Format("{0}: SetState: {1} index {2} on {3} isAvail {4}",Id,codeTypeToName(),index,on,available));

            if(index < 0 || index >= getCount())
                return;

            var wasOn           = vRelays[index];

            vRelays[index]      = on;
            isAvailable[index]  = available;

            // Any report of off, whatever its source, cancels a running timer so it will not send
            // a late off.
            if(!on)
                stopTimer(index);

            // only transmit updates for named relays

            var found           = defIndex.IndexOf(index);

            // The UI is updated through the display position, and only when the slot is named.
            if(found >= 0)
                updateUIRelay(found);

            if(hasPages() && isNamed(index))
                updateUITileLock(index);

            // An event fires only on a real change from a known state while available: null to on
            // raises nothing, on to off raises coN, and an off reported while unavailable is
            // stored silently, so a later available on raises crN.
            if(wasOn.HasValue && wasOn.Value != on && available && isNamed(index))
                raiseEvent(on ? eventOnName(index) : eventOffName(index));
        }

        /// <summary>
        /// Takes a display position, not a slot index, and redraws that switch from the state of
        /// the slot it represents.
        /// </summary>
        private void updateUIRelay(int index)
        {
            onConsole?.Invoke(string.Format("{0}: UpdateUIRelay: {1} index {2}",Id,codeTypeToName(),index));

            var relay           = defIndex[index];

            var ts              = tsRelays[index];
            ts.setLabel(defNames[relay]);
            ts.setValue(vRelays[relay] == true);

            // Offline wins; an unknown state clears the secondary text, and otherwise it is left
            // as it was.
            if(!isAvailable[relay])
                ts.setSecondary("Offline");
            else if(!vRelays[relay].HasValue)
                ts.setSecondary(string.Empty);
        }

        /// <summary>
        /// Takes a slot index; it refreshes the lock switch on that slot's page and the page
        /// subtitle seen on the relay's tile.
        /// </summary>
        private void updateUITileLock(int index)
        {
            onConsole?.Invoke(string.Format("{0}: UpdateUITileLock: {1} index {2}",Id,codeTypeToName(),index));

            if(hasTimer)
            {
                var ts          = tsLocks[index];
                ts.setLabel(defNames[index]);
                ts.setValue(vRelays[index] == true);

                if(!isAvailable[index])
                    ts.setSecondary("Offline");
            }

            // The subtitle is Offline, empty for an unknown state, or the StateOn or StateOff
            // text.
            var s   = !isAvailable[index]                   ? "Offline" :
                       vRelays[index] == null               ? string.Empty :
                       vRelays[index] == true               ? StateOn : StateOff;

            // For an available relay with a non-empty sub-list, the sub-list count text replaces
            // the state text.
            if(hasSubItems && isAvailable[index])
                s   = updateUITileSub(index) ?? s;

            setProperty(CPLLCSDKUIX.uiPageSubTitle(uiPage(index)),s);
        }

        /// <summary>
        /// Both group buttons go through commandAll, so each named slot passes the same checks as a
        /// single command.
        /// </summary>
        private void groupOnButtonPressed()
        {
            commandAll(cmdOn);
        }

        private void groupOffButtonPressed()
        {
            commandAll(cmdOff);
        }

        private sealed partial class SubLists
        {
            public CPLLCSDKExtensionUIButton    btAllOn;
            public CPLLCSDKExtensionUIButton    btAllOff;
            public readonly List<CPLLCSDKExtensionUIToggleSwitch> subRelays     = new List<CPLLCSDKExtensionUIToggleSwitch>();
            public readonly List<string>        names       = new List<string>();
            public readonly List<bool?>         vRelays     = new List<bool?>();
            public readonly List<bool>          vAvails     = new List<bool>();
        }

        /// <summary>
        /// Targets of the all-on and all-off sequence actions, behaving as the group buttons do.
        /// </summary>
        private void allOn()
        {
            commandAll(cmdOn);
        }

        private void allOff()
        {
            commandAll(cmdOff);
        }
    }
}
