// What a prefab's stored wiring holds, which the blank prefabs take from the game's code: each button, input field and
// toggle that the code leaves to the prefab calls the handler its screen has for it, and a missing animation clip is a
// blank one that ends at once, raising at its end the animation events the code names for it.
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
	// as Key reads it, the handler (null: none, where the one handler whose name starts with the control's is another's).
	static readonly (Type type, string control, string handler)[] Handlers =
	{
		(typeof(FbLogin), "fblogin", nameof(FbLogin.FbConnect)),
		(typeof(FbLogin), "googlelogin", nameof(FbLogin.GoogleConnect)),
		(typeof(FbLogin), "applelogin", nameof(FbLogin.AppleConnect)),
		(typeof(AnonymousLogin), "submit", nameof(AnonymousLogin.Login)),
		(typeof(AnonymousLogin), "inputfield", nameof(AnonymousLogin.SetProfile)),
		(typeof(DictionaryScreen), "searchinputfieldv2", nameof(DictionaryScreen.ToggleCrossButton)),
		(typeof(ContactListScreen), "searchinputfieldv2", nameof(ContactListScreen.ToggleCrossButton)),
		(typeof(BottomButtonPanel), "create", nameof(BottomButtonPanel.ShowCreateScreen)),
		// The super swap button opens the super swap; SuperSwapApplied is what its confirm does.
		(typeof(BroadcastBottomHUD), "superswap", null),
	};

	// The animation events the code names for the clip of a component's Animator.
	static readonly Dictionary<Type, string[]> AnimationEvents = new Dictionary<Type, string[]>
	{
		{ typeof(RandomOpponentSelector), new[] { "ShowGameStartScreen" } },
	};

	// The messages the engine sends a script by name: never a control's handler.
	static readonly string[] Messages = { "Awake", "Start", "Update", "LateUpdate", "FixedUpdate", "OnEnable", "OnDisable", "OnDestroy",
		"OnApplicationPause", "OnApplicationFocus", "OnApplicationQuit", "OnValidate", "OnRectTransformDimensionsChange" };

	/// <summary>
	/// Gives a built prefab its stored wiring. The handlers of a game component are its public methods that no code calls, and
	/// those named as a click that the code calls but does not hand on itself. A control field of the component (a button, or
	/// an object named as one; a toggle; an input field; a script's click event) that the code does not wire itself calls the
	/// handler named for it (Key: the same name, else the only one that starts with it) or the one Handlers gives. A handler
	/// left over that no button of the prefab calls yet gets a button of its own, named for it.
	/// </summary>
	static void Wire(GameObject prefab)
	{
		var wired = new HashSet<(UnityEngine.Object, string)>();
		foreach (var button in prefab.GetComponentsInChildren<Button>(true))
			for (int i = 0; i < button.onClick.GetPersistentEventCount(); i++) wired.Add((button.onClick.GetPersistentTarget(i), button.onClick.GetPersistentMethodName(i)));
		foreach (var c in prefab.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == Code.Assembly))
		{
			var type = c.GetType();
			var handlers = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.DeclaringType.Assembly == Code.Assembly && m.ReturnType == typeof(void)
				&& !m.IsSpecialName && !m.ContainsGenericParameters && !Messages.Contains(m.Name) && m.GetParameters().All(p => p.IsOptional)
				&& (!Code.Called(m) || !m.IsVirtual && Regex.IsMatch(m.Name, "(Click|Clicked|Pressed|Tapped)$") && !Code.Wires(m))).ToList();
			var named = Handlers.Where(h => h.type.IsInstanceOfType(c)).ToList();
			var used = new HashSet<MethodInfo>();
			foreach (var f in Serialized(type))
			{
				if (f.FieldType.IsArray || Code.Wired.Contains(f) || !(f.GetValue(c) is UnityEngine.Object part) || part == null) continue;
				string key = Key(f.Name);
				var starting = handlers.Where(m => key != "" && Key(m.Name).StartsWith(key)).ToList();
				var entry = named.FirstOrDefault(h => h.control == key);
				var handler = entry.type != null ? (entry.handler == null ? null : type.GetMethod(entry.handler))
					: handlers.FirstOrDefault(m => Key(m.Name) == key) ?? (starting.Count == 1 ? starting[0] : null);
				var click = handler == null || wired.Contains((c, handler.Name)) ? null : Event(part, f.Name);
				if (click == null || click.GetPersistentEventCount() > 0) continue;
				Call(click, c, handler);
				used.Add(handler);
			}
			foreach (var handler in handlers.Where(m => !used.Contains(m) && !wired.Contains((c, m.Name))))
				Call(Child(handler.Name, c.gameObject).AddComponent<Button>().onClick, c, handler);
			foreach (var f in Serialized(type).Where(f => f.FieldType == typeof(AnimationClip) && f.GetValue(c) == null))
				f.SetValue(c, new AnimationClip { name = f.Name });
			if (AnimationEvents.TryGetValue(type, out var events))
			{
				var clip = new AnimationClip { name = type.Name };
				foreach (var e in events) clip.AddEvent(new AnimationEvent { functionName = e });
				(c.GetComponent<Animator>() ?? c.gameObject.AddComponent<Animator>()).runtimeAnimatorController = new RuntimeAnimatorController(clip);
			}
		}
	}

	// A control's name and its handler's, without the words that say it is one: "guestLoginButtonIos" and "GuestLogin" are "guestlogin".
	static string Key(string name) => Regex.Replace(name.ToLowerInvariant(), "^on|button|btn|clicked|click|pressed|tapped|(ios|android)$", "");

	// The event a control raises when used: a button's or a script's click, a toggle's or an input field's change. An object
	// named as a button is one.
	static UnityEventBase Event(UnityEngine.Object part, string name)
	{
		var go = part as GameObject ?? (part as Component)?.gameObject;
		if (go == null) return null;
		foreach (var c in go.GetComponents<Component>())
			foreach (var member in new[] { "onClick", "onPointerClick", "onValueChanged", "OnValueChanged" })
			{
				var value = c.GetType().GetProperty(member)?.GetValue(c) ?? c.GetType().GetField(member)?.GetValue(c);
				if (value is UnityEventBase e) return e;
			}
		return Regex.IsMatch(name, "button|btn", RegexOptions.IgnoreCase) ? go.AddComponent<Button>().onClick : null;
	}

	// The handler called with the event's own arguments where it takes them, else with its defaults.
	static void Call(UnityEventBase e, Component target, MethodInfo handler)
	{
		var parameters = handler.GetParameters().Select(p => p.ParameterType);
		var carried = e.GetType().GetMethod("Invoke").GetParameters().Select(p => p.ParameterType);
		e.AddPersistentListener(target, handler, parameters.SequenceEqual(carried) ? null : handler.GetParameters().Select(p => p.DefaultValue).ToArray());
	}

	/// <summary>What the game's code does with its methods and fields, read from its IL: the methods it calls, makes a delegate
	/// of or names to Invoke or StartCoroutine, and the control fields whose events it gives listeners itself.</summary>
	static class Code
	{
		public static readonly Assembly Assembly = typeof(UIController).Assembly;
		static readonly HashSet<(Module, int)> called = new HashSet<(Module, int)>(), delegated = new HashSet<(Module, int)>();
		static readonly HashSet<string> namedCalls = new HashSet<string>();
		public static readonly HashSet<FieldInfo> Wired = new HashSet<FieldInfo>();
		static readonly Dictionary<short, OpCode> codes = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);
		static readonly string[] byName = { "Invoke", "InvokeRepeating", "StartCoroutine", "SendMessage", "BroadcastMessage" };
		static readonly string[] events = { "get_onClick", "get_onValueChanged", "onClick", "onValueChanged", "OnValueChanged", "OnEndEdit", "onPointerClick" };

		public static bool Called(MethodInfo m) => Wires(m) || new[] { m, m.GetBaseDefinition() }.Any(b => called.Contains((b.Module, b.MetadataToken)));
		// The code hands the method on itself: as a delegate (a listener, a callback) or by name.
		public static bool Wires(MethodInfo m) => namedCalls.Contains(m.Name) || delegated.Contains((m.Module, m.MetadataToken));

		static Code()
		{
			foreach (var t in Assembly.GetTypes())
				foreach (var m in t.GetMethods(All).Cast<MethodBase>().Concat(t.GetConstructors(All)))
					Read(m);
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
			for (int at = 0, sinceField = 9, sinceText = 9; at < il.Length; sinceField++, sinceText++)
			{
				var op = codes[il[at] == 0xFE ? (short)(0xFE00 | il[at + 1]) : il[at]];
				at += op.Size;
				int token = at + 4 <= il.Length ? BitConverter.ToInt32(il, at) : 0;
				if (op.OperandType == OperandType.InlineMethod || op.OperandType == OperandType.InlineField)
				{
					MemberInfo member;
					try { member = op.OperandType == OperandType.InlineMethod ? m.Module.ResolveMethod(token, typeArgs, methodArgs) : (MemberInfo)m.Module.ResolveField(token, typeArgs, methodArgs); }
					catch (ArgumentException) { member = null; }
					if (member is MethodBase callee) (op.Value == OpCodes.Ldftn.Value || op.Value == OpCodes.Ldvirtftn.Value ? delegated : called).Add((callee.Module, callee.MetadataToken));
					if (member != null && events.Contains(member.Name) && sinceField <= 3) Wired.Add(field);
					else if (member is FieldInfo f) { field = f; sinceField = 0; }
					if (member is MethodBase && byName.Contains(member.Name) && sinceText <= 3) namedCalls.Add(text);
				}
				else if (op.OperandType == OperandType.InlineString) { text = m.Module.ResolveString(token); sinceText = 0; }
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
	}
}
