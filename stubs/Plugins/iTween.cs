// Stands in for the iTween 2.x tweening plugin: hash-argument tweens on game time with callbacks by method name.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
		easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
		easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
		easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, MoveBy, Scale, Rotate, Fade, Value, Shake }

	Kind kind;
	Hashtable args;
	EaseType ease;
	LoopType loop;
	float time, delay, elapsed;
	bool islocal, started, stopped, reverse;
	Vector3 from3, to3;
	object fromValue, toValue;
	Graphic[] graphics;
	Renderer[] renderers;
	float[] fromAlpha;
	float toAlpha;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }

	public static void Stop() { foreach (iTween t in FindObjectsOfType<iTween>()) t.Kill(); }
	public static void Stop(GameObject target) { if (target != null) foreach (iTween t in target.GetComponents<iTween>()) t.Kill(); }

	public static void Stop(GameObject target, bool includechildren)
	{
		if (!includechildren) { Stop(target); return; }
		if (target != null) foreach (iTween t in target.GetComponentsInChildren<iTween>()) t.Kill();
	}

	static void Launch(GameObject target, Hashtable source, Kind kind)
	{
		if (target == null) return;
		Hashtable args = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in source) args[e.Key] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.time = Num(args["time"], 1f);
		t.delay = Num(args["delay"], 0f);
		t.islocal = args["islocal"] is bool local && local;
		t.ease = args["easetype"] is string es ? (EaseType)Enum.Parse(typeof(EaseType), es, true)
			: args["easetype"] is EaseType et ? et : EaseType.easeOutExpo;
		t.loop = args["looptype"] is string ls ? (LoopType)Enum.Parse(typeof(LoopType), ls, true)
			: args["looptype"] is LoopType lt ? lt : LoopType.none;
	}

	static float Num(object value, float fallback) { return value == null ? fallback : Convert.ToSingle(value); }

	void Kill()
	{
		if (stopped) return;
		stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (stopped || args == null) return;
		// Time.deltaTime is always used here and the ignoretimescale key is never read, whereas
		// iTween runs a tween on real time when that key is true.
		float dt = Time.deltaTime;
		if (!started)
		{
			delay -= dt;
			if (delay > 0f) return;
			dt = -delay;
			Begin();
		}
		elapsed += dt;
		float p = time > 0f ? Mathf.Min(elapsed / time, 1f) : 1f;
		Apply(reverse ? 1f - p : p);
		if (stopped) return;
		if (p < 1f) return;
		if (loop == LoopType.none || time <= 0f)
		{
			Kill();
			Callback("oncomplete", args["oncompleteparams"]);
			return;
		}
		elapsed %= time;
		if (loop == LoopType.pingPong) reverse = !reverse;
	}

	// Reads the start values once the delay is over, as iTween does, and ends a running tween of the same kind.
	void Begin()
	{
		started = true;
		if (kind != Kind.Value)
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && other.started && other.kind == kind) other.Kill();
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Move:
			case Kind.MoveBy:
			case Kind.Shake:
				from3 = islocal ? tr.localPosition : tr.position;
				// A path key is not read here. iTween's MoveTo follows the given points in order
				// instead of going straight to one position.
				if (kind == Kind.Move) to3 = Target("position", from3);
				else to3 = from3 + Target("amount", Vector3.zero);
				break;
			case Kind.Scale:
				from3 = tr.localScale;
				to3 = Target("scale", from3);
				break;
			case Kind.Rotate:
				from3 = islocal ? tr.localEulerAngles : tr.eulerAngles;
				to3 = Target("rotation", from3);
				break;
			case Kind.Fade:
				bool children = !(args["includechildren"] is bool inc) || inc;
				graphics = children ? GetComponentsInChildren<Graphic>() : GetComponents<Graphic>();
				renderers = children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
				fromAlpha = new float[graphics.Length + renderers.Length];
				for (int i = 0; i < graphics.Length; i++) fromAlpha[i] = graphics[i].color.a;
				for (int i = 0; i < renderers.Length; i++) fromAlpha[graphics.Length + i] = renderers[i].material.color.a;
				toAlpha = Num(args["alpha"] ?? args["amount"], 0f);
				break;
			case Kind.Value:
				fromValue = args["from"];
				toValue = args["to"];
				break;
		}
		if (args["speed"] != null && kind != Kind.Value && kind != Kind.Fade && kind != Kind.Shake)
		{
			Vector3 d = to3 - from3;
			time = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z) / Num(args["speed"], 1f);
		}
	}

	// A Vector3 under key, else the current value with the x, y, z keys that are given.
	Vector3 Target(string key, Vector3 current)
	{
		if (args[key] is Vector3 v) return v;
		if (args[key] is Vector2 v2) return new Vector3(v2.x, v2.y, current.z);
		return new Vector3(Num(args["x"], current.x), Num(args["y"], current.y), Num(args["z"], current.z));
	}

	void Apply(float p)
	{
		float e = Ease(ease, p);
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Move:
			case Kind.MoveBy:
				if (islocal) tr.localPosition = Lerp(from3, to3, e); else tr.position = Lerp(from3, to3, e);
				break;
			case Kind.Shake:
				float k = 1f - p;
				Vector3 a = Target("amount", Vector3.zero);
				Vector3 pos = from3 + new Vector3(UnityEngine.Random.Range(-a.x, a.x) * k, UnityEngine.Random.Range(-a.y, a.y) * k, UnityEngine.Random.Range(-a.z, a.z) * k);
				if (islocal) tr.localPosition = pos; else tr.position = pos;
				break;
			case Kind.Scale:
				tr.localScale = Lerp(from3, to3, e);
				break;
			case Kind.Rotate:
				// The Euler angles are lerped straight here, so a turn from 350 to 10 degrees
				// sweeps 340 degrees back through 180. iTween's RotateTo takes the shorter
				// 20-degree way on each axis.
				if (islocal) tr.localRotation = Quaternion.Euler(Lerp(from3, to3, e)); else tr.rotation = Quaternion.Euler(Lerp(from3, to3, e));
				break;
			case Kind.Fade:
				for (int i = 0; i < graphics.Length; i++)
					if (graphics[i] != null) graphics[i].color = WithAlpha(graphics[i].color, fromAlpha[i] + (toAlpha - fromAlpha[i]) * e);
				for (int i = 0; i < renderers.Length; i++)
					if (renderers[i] != null) renderers[i].material.color = WithAlpha(renderers[i].material.color, fromAlpha[graphics.Length + i] + (toAlpha - fromAlpha[graphics.Length + i]) * e);
				break;
		}
		if (kind == Kind.Value) Callback("onupdate", LerpValue(fromValue, toValue, e));
		else if (args["onupdate"] != null) Callback("onupdate", args["onupdateparams"]);
	}

	// Sends the named method to the key's target ("oncompletetarget", …), or to this object when no target is given.
	void Callback(string key, object param)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args.ContainsKey(key + "target") ? args[key + "target"] as GameObject : gameObject;
		if (target == null) return;
		if (param == null) target.SendMessage(method); else target.SendMessage(method, param);
	}

	static Color WithAlpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }

	static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }

	static object LerpValue(object a, object b, float t)
	{
		if (a is Vector3 a3 && b is Vector3 b3) return Lerp(a3, b3, t);
		if (a is Vector2 a2 && b is Vector2 b2) return new Vector2(a2.x + (b2.x - a2.x) * t, a2.y + (b2.y - a2.y) * t);
		if (a is Color ac && b is Color bc)
			return new Color(ac.r + (bc.r - ac.r) * t, ac.g + (bc.g - ac.g) * t, ac.b + (bc.b - ac.b) * t, ac.a + (bc.a - ac.a) * t);
		// iTween's ValueTo also tweens a Rect from and to. Here a Rect has no case above, so it
		// falls to Convert.ToSingle, which throws for it.
		float from = Num(a, 0f);
		return from + (Num(b, 0f) - from) * t;
	}

	// The share of the way from start to end at time share t (0..1); some curves overshoot.
	static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f, s2 = s * 1.525f, pi = (float)Math.PI;
		switch (type)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - Pow(1f - t, 3);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(2f - 2f * t, 3) / 2f;
			case EaseType.easeInQuart: return Pow(t, 4);
			case EaseType.easeOutQuart: return 1f - Pow(1f - t, 4);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(2f - 2f * t, 4) / 2f;
			case EaseType.easeInQuint: return Pow(t, 5);
			case EaseType.easeOutQuint: return 1f - Pow(1f - t, 5);
			case EaseType.easeInOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(2f - 2f * t, 5) / 2f;
			case EaseType.easeInSine: return 1f - (float)Math.Cos(t * pi / 2f);
			case EaseType.easeOutSine: return (float)Math.Sin(t * pi / 2f);
			case EaseType.easeInOutSine: return (1f - (float)Math.Cos(t * pi)) / 2f;
			case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
			case EaseType.easeInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInOutCirc:
				return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - Pow(2f - 2f * t, 2)) + 1f) / 2f;
			case EaseType.spring:
				return ((float)Math.Sin(t * pi * (0.2f + 2.5f * t * t * t)) * (float)Math.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			case EaseType.easeInBounce: return 1f - Bounce(1f - t);
			case EaseType.easeOutBounce: return Bounce(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: return 1f + (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s);
			case EaseType.easeInOutBack:
				return t < 0.5f ? 2f * t * t * ((s2 + 1f) * 2f * t - s2) : 1f + 2f * (t - 1f) * (t - 1f) * ((s2 + 1f) * (2f * t - 2f) + s2);
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f) return t;
				return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * 2 * Math.PI / 3));
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3)) + 1f;
			case EaseType.easeInOutElastic:
				if (t <= 0f || t >= 1f) return t;
				double c = 2 * Math.PI / 4.5;
				return t < 0.5f ? -(float)(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * c)) / 2f
					: (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * c)) / 2f + 1f;
			case EaseType.punch:
				if (t <= 0f || t >= 1f) return 0f;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin(t * 2 * Math.PI / 0.3));
			default: return t;
		}
	}

	static float Pow(float x, int n) { float r = 1f; for (int i = 0; i < n; i++) r *= x; return r; }

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
