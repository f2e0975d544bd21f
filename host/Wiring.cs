// What a prefab's stored wiring holds, which the blank prefabs take from the game's code: each button, input field, toggle
// and script's own stored event that the code leaves to the prefab calls the handler its screen has for it, and a missing
// animation clip is a blank one that ends at once, raising at its end the animation events the code names for it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Prefabs
{
	// Controls whose handler is not named for them, or is one that the code also calls: the component, the control's name
	// as Key reads it (a control field, or the script's own stored event), the handler (null: none, where the one handler
	// named for the control is another's). A control with two events (a tab's unlocked and locked actions) lists a handler
	// for each. A handler listed here that no control calls has a button of its own though neither its name nor its tap sound
	// says a tap, or though the code also calls it.
	static readonly (Type type, string control, string handler)[] Handlers =
	{
		(typeof(FbLogin), "fblogin", nameof(FbLogin.FbConnect)),
		(typeof(FbLogin), "googlelogin", nameof(FbLogin.GoogleConnect)),
		(typeof(FbLogin), "applelogin", nameof(FbLogin.AppleConnect)),
		(typeof(AnonymousLogin), "submit", nameof(AnonymousLogin.Login)),
		(typeof(AnonymousLogin), "inputfield", nameof(AnonymousLogin.SetProfile)),
		(typeof(DictionaryScreen), "searchinputfieldv2", nameof(DictionaryScreen.ToggleCrossButton)),
		(typeof(DictionaryScreen), "soundv2", nameof(DictionaryScreen.PlayTextToSpeech)),
		(typeof(ContactListScreen), "searchinputfieldv2", nameof(ContactListScreen.ToggleCrossButton)),
		(typeof(BottomButtonPanel), "create", nameof(BottomButtonPanel.ShowCreateScreen)),
		(typeof(BottomButtonPanel), "homesingle", nameof(BottomButtonPanel.ShowMultiplayerGameScreen)),
		(typeof(BottomButtonPanel), "questssingle", nameof(BottomButtonPanel.ShowQuestCenterScreen)),
		(typeof(BottomButtonPanel), "questssingle", nameof(BottomButtonPanel.ShowQuestCenterLockedToaster)),
		(typeof(ProfileScreenV2), "friend", nameof(ProfileScreenV2.TopNavFriendAction)),
		(typeof(EditProfileV2), "done", nameof(EditProfileV2.SaveButtonClicked)),
		(typeof(EditProfileV2), "cancel", nameof(EditProfileV2.OnBackButtonPressed)),
		(typeof(ProfileScreenV3), "seepreviewdefault", nameof(ProfileScreenV3.CattalyaPreviewClicked)),
		(typeof(ProfileScreenV3), "seepreviewvintage", nameof(ProfileScreenV3.VintagePreviewClicked)),
		(typeof(ProfileScreenV3), "seepreviewxmas", nameof(ProfileScreenV3.ChristmasPreviewClicked)),
		(typeof(ProfileScreenV3), "morethemestab", nameof(ProfileScreenV3.ShowMoreThemesClicked)),
		// The weekly quest panel's button raises the panel's own stored OnPanelClick.
		(typeof(QuestPanel), "panel", nameof(QuestPanel.QuestPanelClickedUnityEvent)),
		// The spell test's disabled play answers a word that is none of the options.
		(typeof(SpellTestGameScreen), "playdisabled", nameof(SpellTestGameScreen.OnOutOfOptionChosen)),
		// The opened box's actions section holds its continue button.
		(typeof(MysteryBoxRewardPopup), "actionssections", nameof(MysteryBoxRewardPopup.ContinueWithoutReward)),
		// The super swap button opens the super swap; SuperSwapApplied is what its confirm does.
		(typeof(BroadcastBottomHUD), "superswap", null),
		// The play button's handler is also the one the turn's timer raises, through the event the bar subscribes it to.
		(typeof(WSGameboardBottomHUD), "playenabled", nameof(WSGameboardBottomHUD.PlayButtonClicked)),
		// The resign popup's back to the game says no to the resign.
		(typeof(ResignPopUp), "backtogame", nameof(ResignPopUp.NoButtonClicked)),
		// The quest claim popup's cross, shown once its coins land, closes it as the back key does.
		(typeof(DailyQuestAutoClaimPopup), "cross", nameof(DailyQuestAutoClaimPopup.HardwareBackButtonPressed)),
		// Taps whose handler's name says none, each on a button of its own.
		(typeof(MpGameListHeader), "showprofilescreen", nameof(MpGameListHeader.ShowProfileScreenButton)),
		(typeof(MpGameListHeader), "showlevelprogressionscreen", nameof(MpGameListHeader.ShowLevelProgressionScreen)),
		(typeof(MpGameListHeader), "showsettingspanel", nameof(MpGameListHeader.ShowSettingsPanelButton)),
		(typeof(PrivacyPolicyPopup), "acceptprivacypolicy", nameof(PrivacyPolicyPopup.AcceptPrivacyPolicy)),
		(typeof(WotdPanel), "playtexttospeech", nameof(WotdPanel.PlayTextToSpeech)),
		(typeof(QuitScreen), "back", nameof(QuitScreen.Back)),
		(typeof(QuitScreen), "quit", nameof(QuitScreen.Quit)),
		(typeof(FbLoginPopup), "dismissfbpopup", nameof(FbLoginPopup.DismissFbPopup)),
		(typeof(ContactPermissionDialog), "continue", nameof(ContactPermissionDialog.Continue)),
		(typeof(ContactPermissionDialog), "close", nameof(ContactPermissionDialog.Close)),
		(typeof(ContactListDialog), "playselected", nameof(ContactListDialog.PlaySelected)),
		(typeof(ContactListDialog), "notnow", nameof(ContactListDialog.NotNow)),
		(typeof(EditProfileV2), "selectphoto", nameof(EditProfileV2.SelectPhoto)),
		(typeof(EditProfileV2), "choosefbpic", nameof(EditProfileV2.ChooseFBPic)),
		(typeof(EditProfileV2), "dateofbirthpicker", nameof(EditProfileV2.DateOfBirthPicker)),
		// The invite popup's close, which the friends screens' Back also calls.
		(typeof(MysteryBoxDescPopup), "closemysterboxpopup", nameof(MysteryBoxDescPopup.CloseMysterBoxPopup)),
	};

	// The animation events the code names for a component's Animator: raised at the end of its first clip, or of the clip
	// of the state the code's trigger names.
	static readonly Dictionary<Type, (string trigger, string[] events)> AnimationEvents = new Dictionary<Type, (string, string[])>
	{
		{ typeof(RandomOpponentSelector), (null, new[] { "ShowGameStartScreen" }) },
		{ typeof(SpellTestGameScreen), ("puzzleOutro", new[] { nameof(SpellTestGameScreen.OnPuzzleOutroComplete) }) },
	};

	// The messages the engine sends a script by name: never a control's handler.
	static readonly string[] Messages = { "Awake", "Start", "Update", "LateUpdate", "FixedUpdate", "OnEnable", "OnDisable", "OnDestroy",
		"OnApplicationPause", "OnApplicationFocus", "OnApplicationQuit", "OnValidate", "OnRectTransformDimensionsChange" };

	// A handler named as a click; a name that says a tap.
	const string Click = "(Click|Clicked|Pressed|Tapped)$", Tap = "Click|Press|Tap";

	/// <summary>
	/// Gives a built prefab its stored wiring. The handlers of a game component are its public methods that no code calls, and
	/// those named as a click that the code calls but does not hand on itself. A control field of the component (a button, or
	/// an object named as one; a toggle; an input field; a script's own stored events) that the code does not wire itself
	/// calls the handler named for it (Key: the same name, else the only one that starts with it; failing a handler, such a
	/// method that the code also calls) or the ones Handlers gives; of a script's several events, each takes the one whose
	/// name shares its words. A handler left over that is named for its component is the click of the component's own object
	/// where that is a button; another that no button of the prefab calls yet gets a button of its own, named for it, where
	/// its name says a tap, it plays the tap sound, or Handlers names it. An animation event is raised by the clip of its
	/// component's animator, on the component's object.
	/// </summary>
	static void Wire(GameObject prefab)
	{
		var wired = new HashSet<(UnityEngine.Object, string)>();
		foreach (var button in prefab.GetComponentsInChildren<Button>(true))
			for (int i = 0; i < button.onClick.GetPersistentEventCount(); i++) wired.Add((button.onClick.GetPersistentTarget(i), button.onClick.GetPersistentMethodName(i)));
		foreach (var c in prefab.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == Code.Assembly))
		{
			var type = c.GetType();
			var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.DeclaringType.Assembly == Code.Assembly && m.ReturnType == typeof(void)
				&& !m.IsSpecialName && !m.ContainsGenericParameters && !Messages.Contains(m.Name) && m.GetParameters().All(p => p.IsOptional)).ToList();
			var handlers = methods.Where(m => !Code.Called(m) || !m.IsVirtual && Regex.IsMatch(m.Name, Click) && !Code.Wires(m)).ToList();
			var calledToo = methods.Except(handlers).Where(m => !Code.Wires(m)).ToList();
			var named = Handlers.Where(h => h.type.IsInstanceOfType(c)).ToList();
			var used = new HashSet<MethodInfo>();
			foreach (var f in Serialized(type))
			{
				if (f.FieldType.IsArray || Code.Wired.Contains(f) || !(f.GetValue(c) is UnityEngine.Object part) || part == null) continue;
				var entries = named.Where(h => h.control == Key(f.Name)).ToList();
				var (key, stored) = ControlKey(f);
				bool For(MethodInfo m) => key != "" && (Key(m.Name).StartsWith(key) || stored && Key(m.Name).StartsWith("show" + key));
				var candidates = entries.Count > 0 ? entries.Where(h => h.handler != null).Select(h => type.GetMethod(h.handler)).ToList()
					: handlers.Any(For) ? handlers.Where(For).ToList() : calledToo.Where(For).ToList();
				if (candidates.Count == 0) continue;
				var events = Events(part, f.Name, Pick(candidates, key, new[] { "onClick" }, 0) != null, entries.Count > 0);
				for (int i = 0; i < events.Count; i++)
				{
					var handler = Pick(candidates, key, events.Select(e => e.name).ToArray(), i);
					if (handler == null || wired.Contains((c, handler.Name)) || events[i].e.GetPersistentEventCount() > 0) continue;
					Call(events[i].e, c, handler);
					used.Add(handler);
				}
			}
			// A script's own stored event that Handlers names calls the handler named there.
			foreach (var f in Serialized(type).Where(f => f.GetValue(c) is UnityEventBase e && e.GetPersistentEventCount() == 0))
				foreach (var h in named.Where(h => h.control == Key(f.Name) && h.handler != null))
				{
					Call((UnityEventBase)f.GetValue(c), c, type.GetMethod(h.handler));
					used.Add(type.GetMethod(h.handler));
				}
			var left = handlers.Union(named.Where(h => h.handler != null).Select(h => type.GetMethod(h.handler))).Where(m => !used.Contains(m) && !wired.Contains((c, m.Name))).ToList();
			var own = left.Where(m => Words(m.Name).All(Words(type.Name).Contains)).ToList();
			if (own.Count == 1 && Events(c.gameObject, type.Name, true) is var click && click.Count == 1 && click[0].e is Button.ButtonClickedEvent && click[0].e.GetPersistentEventCount() == 0)
			{
				Call(click[0].e, c, own[0]);
				left.Remove(own[0]);
			}
			AnimationEvents.TryGetValue(type, out var animation);
			foreach (var handler in left.Where(m => (Regex.IsMatch(m.Name, Tap) || Code.Taps(m) || named.Any(h => h.handler == m.Name)) && animation.events?.Contains(m.Name) != true))
				Call(Child(handler.Name, c.gameObject).AddComponent<Button>().onClick, c, handler);
			foreach (var f in Serialized(type).Where(f => f.FieldType == typeof(AnimationClip) && f.GetValue(c) == null))
				f.SetValue(c, new AnimationClip { name = f.Name });
			if (animation.events != null)
			{
				var clip = new AnimationClip { name = animation.trigger ?? type.Name };
				foreach (var e in animation.events) clip.AddEvent(new AnimationEvent { functionName = e });
				// The events reach the scripts of the animator's own object: the component's animator is there.
				var animator = c.GetComponent<Animator>() ?? c.gameObject.AddComponent<Animator>();
				animator.runtimeAnimatorController = animation.trigger == null ? new RuntimeAnimatorController(clip) : new RuntimeAnimatorController(new AnimationClip { name = "Entry" }, clip);
				foreach (var f in Serialized(type).Where(f => f.FieldType == typeof(Animator))) f.SetValue(c, animator);
			}
		}
	}

	// A control's name and its handler's, without the words that say it is one: "guestLoginButtonIos" and "GuestLogin" are "guestlogin".
	static string Key(string name) => Regex.Replace(name.ToLowerInvariant(), "^on|button|btn|clicked|click|pressed|tapped|(ios|android)$", "");

	// A control field's key, and whether its kind holds stored events of its own. Such a control named for its kind is keyed by
	// the rest of its name, and its events call the handler named for it or for showing it: "storeSingleButton", a
	// BottomPanelSingleButton, is "store", and its unlocked action calls ShowStoreScreen.
	static (string key, bool stored) ControlKey(FieldInfo f)
	{
		if (!Serialized(f.FieldType).Any(e => typeof(UnityEventBase).IsAssignableFrom(e.FieldType))) return (Key(f.Name), false);
		var words = Split(f.Name);
		for (var kind = Split(f.FieldType.Name); words.Count > 1 && kind.Count > 0 && words[^1] == kind[^1]; kind.RemoveAt(kind.Count - 1)) words.RemoveAt(words.Count - 1);
		return (Key(string.Concat(words)), true);
	}

	static List<string> Split(string name) => Regex.Matches(name, "[A-Z]?[a-z0-9]+|[A-Z]+(?![a-z])").Select(w => w.Value.ToLowerInvariant()).ToList();

	// The words of a name that Key keeps: "OnFriendsClick" is "friends".
	static string[] Words(string name) => Split(name).Where((w, i) => !(i == 0 && w == "on") && !Regex.IsMatch(w, "^(button|btn|clicked|click|pressed|tapped)$")).ToArray();

	// Of the handlers named for a control, the one for its i-th event: the one whose name shares the words that set that event
	// apart from the control's others (a tab's lpLockedAction: ShowEventsScreenLockedToaster), else for the first event one
	// that shares none of the others'; of these the one named for the control alone, else the only one.
	static MethodInfo Pick(List<MethodInfo> candidates, string key, string[] events, int i)
	{
		var words = events.Select(Words).ToList();
		var common = words.Aggregate((a, b) => a.Intersect(b).ToArray());
		bool Shares(MethodInfo m, int e) => Words(m.Name).Intersect(words[e].Except(common)).Any();
		var mine = candidates.Where(m => Shares(m, i)).ToList();
		if (mine.Count == 0 && i == 0) mine = candidates.Where(m => !Enumerable.Range(0, events.Length).Any(e => Shares(m, e))).ToList();
		return mine.FirstOrDefault(m => Key(m.Name) == key) ?? (mine.Count == 1 ? mine[0] : null);
	}

	// The events a control raises when used: a button's click, a toggle's or an input field's change, else a script's own stored
	// events. An object named as a button, or one Handlers names, is one, made so where add.
	static List<(UnityEventBase e, string name)> Events(UnityEngine.Object part, string name, bool add, bool named = false)
	{
		var go = Owner(part);
		var events = new List<(UnityEventBase, string)>();
		if (go == null) return events;
		foreach (var c in go.GetComponents<Component>())
			foreach (var member in new[] { "onClick", "onValueChanged", "OnValueChanged" })
				if ((c.GetType().GetProperty(member)?.GetValue(c) ?? c.GetType().GetField(member)?.GetValue(c)) is UnityEventBase e) return new List<(UnityEventBase, string)> { (e, member) };
		foreach (var script in go.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == Code.Assembly))
			foreach (var f in Serialized(script.GetType()).Where(f => typeof(UnityEventBase).IsAssignableFrom(f.FieldType)))
				if (f.GetValue(script) is UnityEventBase e) events.Add((e, f.Name));
		if (events.Count == 0 && add && (named || Regex.IsMatch(name, "button|btn", RegexOptions.IgnoreCase))) events.Add((go.AddComponent<Button>().onClick, "onClick"));
		return events;
	}

	// The handler called with the event's own arguments where it takes them, else with its defaults.
	static void Call(UnityEventBase e, Component target, MethodInfo handler)
	{
		var parameters = handler.GetParameters().Select(p => p.ParameterType);
		var carried = e.GetType().GetMethod("Invoke").GetParameters().Select(p => p.ParameterType);
		e.AddPersistentListener(target, handler, parameters.SequenceEqual(carried) ? null : handler.GetParameters().Select(p => p.DefaultValue).ToArray());
	}

	/// <summary>What the game's code does with its methods and fields, read from its IL: the methods it calls, makes a delegate
	/// of or names to Invoke or StartCoroutine and those that play the tap sound, the control fields whose events it gives
	/// listeners itself, the screens whose static events a script hears from its Awake, what it reads of each part and the
	/// parts it copies and shows.</summary>
	static class Code
	{
		public static readonly Assembly Assembly = typeof(UIController).Assembly;
		static readonly HashSet<(Module, int)> called = new HashSet<(Module, int)>(), delegated = new HashSet<(Module, int)>(), taps = new HashSet<(Module, int)>();
		static readonly HashSet<string> namedCalls = new HashSet<string>();
		public static readonly HashSet<FieldInfo> Wired = new HashSet<FieldInfo>();
		static readonly Dictionary<short, OpCode> codes = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);
		static readonly string[] byName = { "Invoke", "InvokeRepeating", "StartCoroutine", "SendMessage", "BroadcastMessage" };
		static readonly string[] events = { "get_onClick", "get_onValueChanged", "onClick", "onValueChanged", "OnValueChanged", "OnEndEdit", "onPointerClick" };

		/// <summary>The scripts that join a screen: those that hear, from their Awake, the static events of that screen alone.</summary>
		public static IEnumerable<Type> Joining(Type screen) => hears.Where(h => h.Value.Count == 1 && h.Value.Contains(screen)).Select(h => h.Key);
		static readonly Dictionary<Type, HashSet<Type>> hears = new Dictionary<Type, HashSet<Type>>();

		public static bool Called(MethodInfo m) => Wires(m) || new[] { m, m.GetBaseDefinition() }.Any(b => called.Contains((b.Module, b.MetadataToken)));
		// The code hands the method on itself: as a delegate (a listener, a callback) or by name.
		public static bool Wires(MethodInfo m) => namedCalls.Contains(m.Name) || delegated.Contains((m.Module, m.MetadataToken));
		// The method's body plays the tap sound, as the game's taps do.
		public static bool Taps(MethodInfo m) => taps.Contains((m.Module, m.MetadataToken));

		static Code()
		{
			foreach (var t in Assembly.GetTypes())
				foreach (var m in t.GetMethods(All).Cast<MethodBase>().Concat(t.GetConstructors(All)))
					Read(m);
			Resolve();
		}

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Walks a method's instructions, keeping the last field loaded and string pushed to pair them with the calls that follow.
		static void Read(MethodBase m)
		{
			var il = m.GetMethodBody()?.GetILAsByteArray();
			if (il == null) return;
			var typeArgs = m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null;
			var methodArgs = m.IsGenericMethod ? m.GetGenericArguments() : null;
			FieldInfo field = null;
			string text = null;
			var frame = new Frame();
			for (int at = 0, sinceField = 9, sinceText = 9; at < il.Length; sinceField++, sinceText++)
			{
				var op = codes[il[at] == 0xFE ? (short)(0xFE00 | il[at + 1]) : il[at]];
				at += op.Size;
				int token = at + 4 <= il.Length ? BitConverter.ToInt32(il, at) : 0;
				MemberInfo member = null;
				if (op.OperandType == OperandType.InlineMethod || op.OperandType == OperandType.InlineField)
				{
					try { member = op.OperandType == OperandType.InlineMethod ? m.Module.ResolveMethod(token, typeArgs, methodArgs) : (MemberInfo)m.Module.ResolveField(token, typeArgs, methodArgs); }
					catch (ArgumentException) { member = null; }
					if (member is MethodBase callee) (op.Value == OpCodes.Ldftn.Value || op.Value == OpCodes.Ldvirtftn.Value ? delegated : called).Add((callee.Module, callee.MetadataToken));
					if (member is MethodInfo { Name: nameof(SoundController.playTap) } tap && tap.DeclaringType == typeof(SoundController)) taps.Add((m.Module, m.MetadataToken));
					// Clearing a control's listeners (RemoveAllListeners) is not wiring it: its stored call stays, as in Unity.
					if (member != null && events.Contains(member.Name) && sinceField <= 3) { if (Callee(m, il, at + 4) != "RemoveAllListeners") Wired.Add(field); }
					else if (member is FieldInfo f) { field = f; sinceField = 0; }
					if (member is MethodBase && byName.Contains(member.Name) && sinceText <= 3) namedCalls.Add(text);
					// A script that subscribes in its Awake to a screen's static event (a delegate field set, an event's add).
					if (m.Name == "Awake" && member != null && typeof(WellaLor.BaseScreen).IsAssignableFrom(member.DeclaringType) && !typeof(WellaLor.BaseScreen).IsAssignableFrom(m.DeclaringType)
						&& (op.Value == OpCodes.Stsfld.Value && member is FieldInfo { FieldType: var heard } && typeof(Delegate).IsAssignableFrom(heard) || member is MethodInfo { IsStatic: true } add && add.Name.StartsWith("add_")))
						(hears.TryGetValue(m.DeclaringType, out var screens) ? screens : hears[m.DeclaringType] = new HashSet<Type>()).Add(member.DeclaringType);
				}
				else if (op.OperandType == OperandType.InlineString) { text = m.Module.ResolveString(token); sinceText = 0; }
				Step(frame, m, op, member, op.OperandType == OperandType.ShortInlineI ? (sbyte)il[at] : op.OperandType == OperandType.ShortInlineVar ? il[at]
					: op.OperandType == OperandType.InlineVar ? BitConverter.ToUInt16(il, at) : token);
				at += op.OperandType switch
				{
					OperandType.InlineNone => 0,
					OperandType.ShortInlineBrTarget or OperandType.ShortInlineI or OperandType.ShortInlineVar => 1,
					OperandType.InlineVar => 2,
					OperandType.InlineI8 or OperandType.InlineR => 8,
					OperandType.InlineSwitch => 4 + 4 * token,
					_ => 4,
				};
			}
		}

		// The name of the method the instruction at a place calls, where it is a call.
		static string Callee(MethodBase m, byte[] il, int at)
		{
			if (at + 5 > il.Length || il[at] != OpCodes.Call.Value && il[at] != OpCodes.Callvirt.Value) return null;
			try { return m.Module.ResolveMethod(BitConverter.ToInt32(il, at + 1), m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null).Name; }
			catch (ArgumentException) { return null; }
		}

		/// <summary>What the code reads of each part: a field's part, the script's own object (keyed by the script's type) or a
		/// method's result, with the places of the children it reads (~n: a list's entry n) and the component it gets there;
		/// the size of each list of parts for the entries the code reads by a constant index, where the code does not fill it.</summary>
		public static readonly Dictionary<MemberInfo, List<(int[] path, Type type)>> Reads = new Dictionary<MemberInfo, List<(int[], Type)>>();
		public static readonly Dictionary<FieldInfo, int> Sizes = new Dictionary<FieldInfo, int>();
		// The parts the code copies (Instantiate), and those it shows itself or a copy of (SetActive, but with false).
		public static readonly HashSet<FieldInfo> Copied = new HashSet<FieldInfo>(), Shown = new HashSet<FieldInfo>();
		static readonly HashSet<FieldInfo> filled = new HashSet<FieldInfo>();
		static readonly Dictionary<MemberInfo, Part> aliases = new Dictionary<MemberInfo, Part>();
		static readonly string[] fills = { "Add", "AddRange", "Insert", "Clear", "Remove", "RemoveAt" };
		// The place of a part's last child (GetChild(childCount - 1)), and of the part or a child of it (GetComponentInChildren).
		public const int Last = int.MaxValue, InChildren = int.MinValue;
		static readonly object childCount = new object();

		// A part as the code holds it: what it comes from and the places read from there, or else the part a variable set on
		// another branch holds.
		sealed class Part
		{
			public MemberInfo Of;
			public int[] Path = new int[0];
			public Part Or;
			public Part To(int place) => new Part { Of = Of, Path = Path.Append(place).ToArray(), Or = Or?.To(place) };
		}

		// What a method holds on its stack (parts and constants), in its locals and in the fields it sets (parts).
		sealed class Frame
		{
			public readonly List<object> Stack = new List<object>();
			public readonly Dictionary<int, object> Locals = new Dictionary<int, object>();
			public readonly Dictionary<FieldInfo, object> Set = new Dictionary<FieldInfo, object>();
		}

		// One instruction on the frame: a part comes from a field's load, the script itself, a copy (Instantiate), a call or a
		// variable; transform and gameObject are the same part, GetChild(constant or childCount - 1) and a list's entry at a
		// constant a part of it; GetComponent<T>() reads T there, GetComponentInChildren<T>() of a field's part there or in a child.
		static void Step(Frame frame, MethodBase m, OpCode op, MemberInfo member, int operand)
		{
			var call = member as MethodBase;
			short v = op.Value;
			int Count(StackBehaviour b) => b.ToString().EndsWith("0") ? 0 : b.ToString().Split('_').Length;
			int pops = op.StackBehaviourPop != StackBehaviour.Varpop ? Count(op.StackBehaviourPop)
				: call != null ? call.GetParameters().Length + (call.IsStatic || v == OpCodes.Newobj.Value ? 0 : 1)
				: m is MethodInfo mi && mi.ReturnType != typeof(void) ? 1 : 0;
			var args = frame.Stack.Skip(Math.Max(0, frame.Stack.Count - pops)).Concat(Enumerable.Repeat<object>(null, Math.Max(0, pops - frame.Stack.Count))).ToArray();
			frame.Stack.RemoveRange(Math.Max(0, frame.Stack.Count - pops), Math.Min(pops, frame.Stack.Count));
			var part = args.FirstOrDefault() as Part;
			int? at = args.Length > 1 ? args[1] as int? : null;
			object result = null;
			if (v == OpCodes.Ldarg_0.Value && !m.IsStatic && typeof(Component).IsAssignableFrom(m.DeclaringType)) result = new Part { Of = m.DeclaringType };
			else if (v >= OpCodes.Ldc_I4_M1.Value && v <= OpCodes.Ldc_I4_8.Value) result = v - OpCodes.Ldc_I4_0.Value;
			else if (v == OpCodes.Ldc_I4_S.Value || v == OpCodes.Ldc_I4.Value) result = operand;
			else if (v >= OpCodes.Ldloc_0.Value && v <= OpCodes.Ldloc_3.Value || v == OpCodes.Ldloc_S.Value || v == OpCodes.Ldloc.Value)
				frame.Locals.TryGetValue(op.OperandType == OperandType.InlineNone ? v - OpCodes.Ldloc_0.Value : operand, out result);
			else if (v >= OpCodes.Stloc_0.Value && v <= OpCodes.Stloc_3.Value || v == OpCodes.Stloc_S.Value || v == OpCodes.Stloc.Value)
			{
				int local = op.OperandType == OperandType.InlineNone ? v - OpCodes.Stloc_0.Value : operand;
				frame.Locals[local] = args[0] is Part set && frame.Locals.TryGetValue(local, out var held) && held is Part other && other.Of != set.Of ? new Part { Of = set.Of, Path = set.Path, Or = other } : args[0] as Part;
			}
			else if (v == OpCodes.Dup.Value) result = args[0];
			else if (v == OpCodes.Ldfld.Value && member is FieldInfo f && !frame.Set.TryGetValue(f, out result)) result = new Part { Of = f.Name == "<>4__this" ? f.FieldType : f };
			else if (v == OpCodes.Stfld.Value && member is FieldInfo field)
			{
				frame.Set[field] = args[1] as Part;
				if (args[1] is Part captured && field.DeclaringType.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) aliases[field] = captured;
			}
			else if (v == OpCodes.Ret.Value && args.FirstOrDefault() is Part returned && m.GetParameters().Length == 0) aliases[m] = returned;
			else if (op.Name.StartsWith("ldelem") || call?.Name == "get_Item" && call.DeclaringType.IsGenericType && call.DeclaringType.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (part != null && part.Path.Length == 0 && part.Of is FieldInfo list && at is int n)
				{
					Sizes[list] = Math.Max(n + 1, Sizes.TryGetValue(list, out var size) ? size : 0);
					result = part.To(~n);
				}
			}
			else if (call != null && (call.Name == "get_transform" || call.Name == "get_gameObject")) result = part;
			else if (call?.Name == "GetChild" && at is int child && part != null)
			{
				if (child != Last) Read(part.To(child), typeof(Transform));
				result = part.To(child);
			}
			else if (call?.Name == "get_childCount" && part != null) result = childCount;
			else if (v == OpCodes.Sub.Value && args[0] == childCount && at == 1) result = Last;
			else if ((call?.Name == "GetComponent" || call?.Name == "GetComponentInChildren" && part?.Of is FieldInfo) && call.IsGenericMethod && !call.ContainsGenericParameters && part != null)
			{
				Read(call.Name == "GetComponent" ? part : part.To(InChildren), ((MethodInfo)call).GetGenericArguments()[0]);
				result = part;
			}
			else if (call?.Name == "Instantiate" && call.DeclaringType == typeof(UnityEngine.Object)) { result = part; if (part?.Of is FieldInfo copied && part.Path.Length == 0) Copied.Add(copied); }
			else if (call?.Name == "SetActive" && at != 0) { for (var held = part; held != null; held = held.Or) if (held.Of is FieldInfo shown && held.Path.Length == 0) Shown.Add(shown); }
			else if (call != null && fills.Contains(call.Name) && call.DeclaringType.IsGenericType && call.DeclaringType.GetGenericTypeDefinition() == typeof(List<>) && part?.Of is FieldInfo code) filled.Add(code);
			else if (call is MethodInfo get && get.Module == m.Module && get.GetParameters().Length == 0 && get.ReturnType != typeof(void)) result = new Part { Of = get };
			int pushes = op.StackBehaviourPush == StackBehaviour.Varpush ? (call is MethodInfo r && r.ReturnType == typeof(void) ? 0 : 1) : Count(op.StackBehaviourPush);
			for (int i = 0; i < pushes; i++) frame.Stack.Add(result);
			if (op.FlowControl == FlowControl.Branch || op.FlowControl == FlowControl.Return || op.FlowControl == FlowControl.Throw
				|| op.StackBehaviourPop == StackBehaviour.Varpop && call == null && v != OpCodes.Ret.Value) frame.Stack.Clear();
		}

		// A child read by place is there (its Transform), as is the component read.
		static void Read(Part part, Type type)
		{
			for (; part != null; part = part.Or)
			{
				if (!Reads.TryGetValue(part.Of, out var reads)) Reads[part.Of] = reads = new List<(int[], Type)>();
				reads.Add((part.Path, type));
			}
		}

		// The reads of a method's result or of a variable a lambda captures are reads of the part it holds; a list the code
		// fills itself has no fixed size.
		static void Resolve()
		{
			foreach (var (alias, part) in aliases)
				if (Reads.Remove(alias, out var reads))
					foreach (var (path, type) in reads)
						for (var held = part; held != null; held = held.Or) Read(new Part { Of = held.Of, Path = held.Path.Concat(path).ToArray() }, type);
			foreach (var list in filled) Sizes.Remove(list);
		}
	}
}
