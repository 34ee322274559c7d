/*
 * Builds the demo level in code for the host program. New must be called first. It resets the
 * engine loop, which also clears saved PlayerPrefs and registered assets, and it empties every
 * message list. It then registers one sprite prefab per rider and board name, and only after that
 * creates the Hud, so the Hud's subscriptions survive. The other helpers add the player, box
 * surfaces, rails and trigger items to the live scene. They share the layer numbers and name
 * arrays so that masks, layers and resource names match.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's part, built in code: the player with its Inspector values and placeholder prefabs,
/// floors, slides, rails and items, and a HUD that hears the player's events.
/// </summary>
public static class DemoScene
{
	/// <summary>
	/// NameToLayer looks each name up in the stub's layer table, giving 8, 9 and 10 here; a name
	/// missing from that table would give -1.
	/// </summary>
	public static readonly int RunOn = LayerMask.NameToLayer("RunOn");
	public static readonly int SlideOn = LayerMask.NameToLayer("SlideOn");
	public static readonly int Pickup = LayerMask.NameToLayer("Pickup");

	/// <summary>
	/// Each name is registered as a resource under a prefix in New and listed under the same prefix
	/// in Upgrades, so the two resource names match, for example "Rider_Boy".
	/// </summary>
	static readonly string[] s_Riders = { "Boy", "Ride", "PimpDroid" };
	static readonly string[] s_Boards = { "Basic", "W", "Eye", "HH", "Leop", "Tig" };

	/// <summary>A new empty scene with the placeholder art registered; the HUD listens.</summary>
	public static Hud New()
	{
		EngineLoop.Reset();
		MessageManagerScript.RoundEndEvent();
		foreach(string rider in s_Riders)
			Resources.Register("Rider_" + rider, Sprite("Rider_" + rider));
		foreach(string board in s_Boards)
			Resources.Register("Board_" + board, Sprite("Board_" + board));
		return new Hud();
	}

	/// <summary>The shop's saved choices.</summary>
	public static void SaveChoices(string rider, string board, float highScore)
	{
		PlayerPrefs.SetString("Ride_Upg_Choose_Char", "Char" + rider);
		PlayerPrefs.SetString("Ride_Upg_Choose_Board", "Board" + board);
		PlayerPrefs.SetFloat("Ride_HighScore", highScore);
	}

	/// <summary>
	/// Each sprite carries 18 half-second clips: nine names, bare and with the "Board" prefix. Only
	/// names that start with Run or Slide loop, which covers SlideUp and SlideDown and their Board
	/// versions.
	/// </summary>
	static GameObject Sprite(string name)
	{
		GameObject sprite = new GameObject(name);
		sprite.AddComponent<Renderer>();
		List<tk2dAnimatedSprite.Clip> clips = new List<tk2dAnimatedSprite.Clip>();
		foreach(string prefix in new string[] { "", "Board" }) {
			foreach(string clipName in new string[] { "Run", "Slide", "SlideUp", "SlideDown", "Jump", "Flip", "Flip1", "Flip2", "Attack" }) {
				tk2dAnimatedSprite.Clip clip = new tk2dAnimatedSprite.Clip();
				clip.m_Name = prefix + clipName;
				clip.m_Length = .5f;
				clip.m_Loop = clipName.StartsWith("Run") || clipName.StartsWith("Slide");
				clips.Add(clip);
			}
		}
		sprite.AddComponent<tk2dAnimatedSprite>().m_Clips = clips.ToArray();
		return sprite;
	}

	/// <summary>
	/// MakePrefab takes the effect and its Sparks child out of the scene, so neither one gets Start
	/// or Update calls nor is found by tag.
	/// </summary>
	static Transform Effect(string name)
	{
		GameObject effect = new GameObject(name);
		effect.AddComponent<ParticleSystem>();
		effect.AddComponent<ParticleEmitter>();
		GameObject sparks = new GameObject(name + "Sparks");
		sparks.AddComponent<ParticleSystem>();
		sparks.transform.parent = effect.transform;
		return EngineLoop.MakePrefab(effect).transform;
	}

	public static PlayerScript AddPlayer(Vector3 position)
	{
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.transform.position = position;
		player.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
		player.AddComponent<Rigidbody>();

		PlayerScript script = player.AddComponent<PlayerScript>();
		// With layers 8 and 9, the mask is 256 | 512 = 768.
		script.m_FloorMask = (1 << RunOn) | (1 << SlideOn);
		script.m_RideResList = Upgrades("Rider_", s_Riders);
		script.m_BoardResList = Upgrades("Board_", s_Boards);
		script.m_SlideEffectPrefab = Effect("SlideEffect");
		script.m_SlideSplineEffectPrefab = Effect("SlideSplineEffect");
		script.m_RunEffectPrefab = Effect("RunEffect");
		script.m_MagnetEffectPrefab = Effect("MagnetEffect");
		script.m_BoostEffectPrefab = Effect("BoostEffect");
		script.m_CreditEffectPrefab = Effect("CreditEffect");
		script.m_SlideStartEffectPrefab = Effect("SlideStartEffect");
		script.m_BankCollectEffectPrefab = Effect("BankCollectEffect");
		// Three empty slots; the host reads slot 0 once the bank item is gone.
		script.m_BankCollectEffectRefList = new Transform[3];
		script.m_TrailEffectRef = new GameObject("Trail");
		script.m_TrailEffectRef.AddComponent<TrailRenderer>();
		return script;
	}

	static PlayerScript.UpgradeResourceInfo[] Upgrades(string resourcePrefix, string[] names)
	{
		List<PlayerScript.UpgradeResourceInfo> list = new List<PlayerScript.UpgradeResourceInfo>();
		foreach(string name in names) {
			PlayerScript.UpgradeResourceInfo info = new PlayerScript.UpgradeResourceInfo();
			info.m_UpgradeName = name;
			info.m_ResourceName = resourcePrefix + name;
			list.Add(info);
		}
		return list.ToArray();
	}

	/// <summary>A box one unit thick whose top runs from one point to the other.</summary>
	public static GameObject AddSurface(string tag, int layer, Vector3 from, Vector3 to)
	{
		GameObject surface = new GameObject(tag);
		surface.tag = tag;
		surface.layer = layer;
		// Example: from (60, -0.5, 0) to (110, -0.5, 0) gives an identity rotation, a centre of
		// (85, -1, 0) and a 50 by 1 by 2 box whose top face lies at y = -0.5. Equal points give an
		// identity rotation and a zero-length box.
		surface.transform.rotation = Quaternion.FromToRotation(Vector3.right, to - from);
		// The box is moved half a unit down along its own up axis so that its top face, not its
		// centre, lies on the line.
		surface.transform.position = (from + to) * .5f - surface.transform.up * .5f;
		surface.AddComponent<BoxCollider>().size = new Vector3(Vector3.Distance(from, to), 1f, 2f);
		return surface;
	}

	/// <summary>A straight rail: a spline with a slide collider below it.</summary>
	public static RageSpline AddRail(Vector3 from, Vector3 to)
	{
		GameObject rail = new GameObject("Rail");
		rail.transform.position = from;
		RageSpline spline = rail.AddComponent<RageSpline>();
		// The points are local to the rail object, which sits at from, so the first point is the
		// origin.
		spline.m_Points = new Vector3[] { Vector3.zero, to - from };
		AddSurface("RailSpline", SlideOn, from, to).transform.parent = rail.transform;
		return spline;
	}

	static GameObject AddItem(string name, Vector3 position)
	{
		GameObject item = new GameObject(name);
		item.tag = "Pickup";
		item.layer = Pickup;
		item.transform.position = position;
		item.AddComponent<BoxCollider>().isTrigger = true;
		item.AddComponent<Rigidbody>().isKinematic = true;
		return item;
	}

	public static BankCollectScript AddBank(Vector3 position)
	{
		return AddItem("Bank", position).AddComponent<BankCollectScript>();
	}

	public static UpgradeCollectScript AddUpgrade(Vector3 position, string upgradeName, int level)
	{
		UpgradeCollectScript upgrade = AddItem("Upgrade" + upgradeName, position).AddComponent<UpgradeCollectScript>();
		upgrade.m_UpgradeName = upgradeName;
		upgrade.m_UpgradeLevel = level;
		return upgrade;
	}
}

/// <summary>What a HUD hears from the player: stats set and raised, and the other events.</summary>
public class Hud
{
	public readonly Dictionary<string, float> m_Stats = new Dictionary<string, float>();
	public readonly List<string> m_Events = new List<string>();

	public Hud()
	{
		// New empties the lists before it builds the Hud, so this Hud is the only listener in a
		// fresh scene.
		MessageManagerScript.SetStatEventList += (stat, value) => m_Stats[stat] = value;
		// An unknown stat counts from 0, so a first increase of 5 stores 5.
		MessageManagerScript.IncStatEventList += (stat, amount) => m_Stats[stat] = Stat(stat) + amount;
		MessageManagerScript.PimpDroidSpawnedEventList += () => m_Events.Add("PimpDroidSpawned");
		MessageManagerScript.PlayerPrefFloatChangedEventList += (key, value) => m_Events.Add(key + "=" + value);
		MessageManagerScript.PlayerDeathVolumeEventList += () => m_Events.Add("PlayerDeathVolume");
	}

	public float Stat(string stat)
	{
		float value;
		return m_Stats.TryGetValue(stat, out value) ? value : 0f;
	}
}
