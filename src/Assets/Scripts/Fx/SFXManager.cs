/*
 * Plays pooled visual effects of seven kinds (particles, sprite animations, floating text, fruit
 * splashes, bomb streaks, ice shards and sparks) and returns each one to its pool when it
 * finishes. Each Play method creates its SpawnPool on first use and registers a PrefabPool the
 * first time a type index is seen, tracking this in the matching check list. It then spawns the
 * instance, places it, starts its animation and records it in a live list. Every frame, Update
 * polls each live list, despawns finished instances and removes them afterwards through a scratch
 * list. Start must run before any Play call, because it creates the lists those calls write to.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Data.Board;

public class SFXManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the last instance to wake becomes the shared one.
	/// </summary>
	public static SFXManager inst;

	public Transform[] particleFxPrefabs;
	public Transform[] spriteFxPrefabs;
	public Transform[] textFxPrefabs;
	public Transform[] fruitFxPrefabs;
	public Transform[] streakFxPrefabs;
	public Transform[] iceFxPrefabs;
	public Transform[] sparkFxPrefabs;

	/// <summary>
	/// Each pair is the live instances of one effect kind plus a scratch list of those despawned
	/// this frame.
	/// </summary>
	private List<Transform> particles, desParticles;
	private List<Transform> sprites, desSprites;
	private List<Transform> texts, desTexts;
	private List<Transform> fruits, desFruits;
	private List<Transform> streaks, desStreaks;
	private List<Transform> ices, desIces;
	private List<Transform> sparks, desSparks;
	private SpawnPool particleFxPool,
						spriteFxPool,
						textFxPool,
						fruitFxPool,
						streakFxPool,
						iceFxPool,
						sparkFxPool;
	
	/// <summary>
	/// Type indices already registered as prefab pools, one list per kind, so a prefab is
	/// registered with its pool only once.
	/// </summary>
	private List<int> particleCheck, spriteCheck, textCheck, fruitCheck, streakCheck, iceCheck, sparkCheck;

	void Awake() {
		inst = this;
		// The particle pool is parented to this persistent object, while every other pool is
		// parented to the scene that is current when that pool is first created.
		DontDestroyOnLoad(this);
	}

	void Start() {
		// The particle pool inherits this scale because it is created as a child with local scale
		// one.
		transform.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1);

		particles = new List<Transform>();
		desParticles = new List<Transform>();
		texts = new List<Transform>();		
		desTexts = new List<Transform>();
		sprites = new List<Transform>();		
		desSprites = new List<Transform>();
		fruits = new List<Transform>();		
		desFruits = new List<Transform>();
		streaks = new List<Transform>();		
		desStreaks = new List<Transform>();
		ices = new List<Transform>();		
		desIces = new List<Transform>();
		sparks = new List<Transform>();		
		desSparks = new List<Transform>();

		particleCheck = new List<int>();
		textCheck = new List<int>();
		spriteCheck = new List<int>();
		fruitCheck = new List<int>();
		streakCheck = new List<int>();
		iceCheck = new List<int>();
		sparkCheck = new List<int>();
	}
	
	/// <summary>
	/// Each block applies its own completion test, which is an animation that stopped, a sprite no
	/// longer playing "run", or shards that have fallen far enough.
	/// </summary>
	void Update() {
		foreach(Transform t in particles) {
			if(t.particleSystem.isStopped) {
				desParticles.Add(t);
				particleFxPool.Despawn(t);
			}
		}
		// Removal is deferred to this loop because removing from a list while a foreach walks it
		// would throw.
		foreach(Transform t in desParticles) particles.Remove(t);
		desParticles.Clear();

		foreach(Transform t in texts) {
			if(!t.FindChild("TextMesh").animation.isPlaying) {
				desTexts.Add(t);
				textFxPool.Despawn(t);
				Debug.Log("Remove Text");
			}

		}
		foreach(Transform t in desTexts) texts.Remove(t);
		desTexts.Clear();

		foreach(Transform t in sprites) {
			if(!t.GetComponent<tk2dAnimatedSprite>().IsPlaying("run")) {
				desSprites.Add(t);
				spriteFxPool.Despawn(t);
			}

		}
		foreach(Transform t in desSprites) sprites.Remove(t);
		desSprites.Clear();

		foreach(Transform t in fruits) {
			if(!t.FindChild("Splash").FindChild("SpriteTop").animation.isPlaying) {
				desFruits.Add(t);
				fruitFxPool.Despawn(t);
			}

		}
		foreach(Transform t in desFruits) fruits.Remove(t);
		desFruits.Clear();

		foreach(Transform t in streaks) {
			if(!t.FindChild("Boom").GetComponent<tk2dAnimatedSprite>().IsPlaying("run")) {
				// A streak whose Boom has finished stays alive while its optional Streak1 sprite
				// still animates; prefabs without Streak1 despawn as soon as Boom ends.
				if(t.FindChild("Streak1") != null &&
					t.FindChild("Streak1").FindChild("Sprite").animation.isPlaying)
					continue;

				desStreaks.Add(t);
				streakFxPool.Despawn(t);
			}

		}
		foreach(Transform t in desStreaks) streaks.Remove(t);
		desStreaks.Clear();

		foreach(Transform t in ices) {
			// Ice is finished only once all four shards, moved by the Falling components reset in
			// PlayIceBreak, are below local y -1000.
			if(t.FindChild("ice1").localPosition.y < -1000 &&
				t.FindChild("ice2").localPosition.y < -1000 &&
				t.FindChild("ice3").localPosition.y < -1000 &&
				t.FindChild("ice4").localPosition.y < -1000) {

				desIces.Add(t);
				iceFxPool.Despawn(t);
			}
		}
		foreach(Transform t in desIces) ices.Remove(t);
		desIces.Clear();

		foreach(Transform t in sparks) {
			if(!t.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>().IsPlaying("run")) {
				desSparks.Add(t);
				sparkFxPool.Despawn(t);
			}
		}
		foreach(Transform t in desSparks) sparks.Remove(t);
		desSparks.Clear();
	}

	public void PlayParticleFX(PARTICLE_FX_TYPE type, Vector3 position) {
		PlayParticleFX(type, position.x, position.y, position.z);
	}
	
	public void PlayParticleFX(PARTICLE_FX_TYPE type, float x, float y, float z) {
		if(particleFxPool == null) {
			particleFxPool = PoolManager.Pools.Create("particleFx");
			particleFxPool.transform.parent = transform;
			particleFxPool.transform.localScale = Vector3.one;
		}

		// The enum value is used directly as the array index, so it must lie within
		// particleFxPrefabs.
		Transform prefab = particleFxPrefabs[(int) type];
		if(!particleCheck.Contains((int) type)) {
			particleCheck.Add((int) type);
			PrefabPool prefabPool = new PrefabPool(prefab);
			particleFxPool.CreatePrefabPool(prefabPool);
		}

		Vector3 pos = new Vector3(x, y, z);
		Transform p = particleFxPool.Spawn(prefab, pos, Quaternion.identity);
		p.localScale = Vector3.one;
		// Play is called explicitly because a reused pooled instance may still be in its stopped
		// state.
		p.particleSystem.Play();
		particles.Add(p);
	}

	public void PlayTextFX(TEXT_FX_TYPE type, float x, float y, string customText = null) {
		if(textFxPool == null) {
			textFxPool = PoolManager.Pools.Create("textFx");
			textFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			textFxPool.transform.localScale = Vector3.one;
		}

		Transform prefab = textFxPrefabs[(int) type];
		if(!textCheck.Contains((int) type)) {
			textCheck.Add((int) type);
			PrefabPool prefabPool = new PrefabPool(prefab);
			textFxPool.CreatePrefabPool(prefabPool);
		}

		// Keeps the prefab's z depth and overrides only x and y.
		Vector3 pos = prefab.position;
		pos.x = x;
		pos.y = y;
		Transform p = textFxPool.Spawn(prefab, pos, Quaternion.identity);

		// When customText is null the mesh text is left as it is.
		if(customText != null) {
			tk2dTextMesh mesh = p.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
			mesh.text = customText;
			mesh.Commit();
		}
		
		p.parent = textFxPool.transform;
		// Text instances are scaled to twice the pool's unit scale after being reparented.
		p.localScale = Vector3.one * 2;
		texts.Add(p);
		Debug.Log(p.transform.position.x+":"+y);
	}

	public void PlaySpriteFX(SPRITE_FX_TYPE type, float x, float y, string customText = null) {
		if(spriteFxPool == null) {
			spriteFxPool = PoolManager.Pools.Create("spriteFx");
			spriteFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			spriteFxPool.transform.localScale = Vector3.one;
		}

		Transform prefab = spriteFxPrefabs[(int) type];
		if(!spriteCheck.Contains((int) type)) {
			spriteCheck.Add((int) type);
			PrefabPool prefabPool = new PrefabPool(prefab);
			spriteFxPool.CreatePrefabPool(prefabPool);
		}

		Vector3 pos = prefab.position;
		pos.x = x;
		pos.y = y;
		pos.z = -5;
		Transform p = spriteFxPool.Spawn(prefab, pos, Quaternion.identity);
		// Scale is made uniform from the prefab's x scale alone.
		p.localScale = Vector3.one * prefab.localScale.x;
		p.GetComponent<tk2dAnimatedSprite>().Play("run");
		p.parent = spriteFxPool.transform;
		sprites.Add(p);
	}

	public void PlayStreakFX(STREAK_FX_TYPE type, float x, float y, float scale = 1) {
		if(streakFxPool == null) {
			streakFxPool = PoolManager.Pools.Create("streakFx");
			streakFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			streakFxPool.transform.localScale = Vector3.one;
		}

		Transform prefab = streakFxPrefabs[(int) type];
		// COLOR's registration is tracked under key 2 rather than its own enum value, while its
		// prefab still comes from (int)type.
		int typeInt = (int) type;
		if(type == STREAK_FX_TYPE.COLOR)
			typeInt = 2;
		if(!streakCheck.Contains(typeInt)) {
			streakCheck.Add(typeInt);
			PrefabPool prefabPool = new PrefabPool(prefab);
			streakFxPool.CreatePrefabPool(prefabPool);
		}

		Vector3 pos = prefab.position;
		pos.x = x;
		pos.y = y;
		pos.z = -4;
		Transform p = streakFxPool.Spawn(prefab, pos, Quaternion.identity);
		p.localScale = Vector3.one * scale;
		p.FindChild("Boom").GetComponent<tk2dAnimatedSprite>().Play("run");

		p.parent = streakFxPool.transform;
		streaks.Add(p);

		// Each streak type picks its board sound; GRANDCROSS plays two, the second with 0.274
		// passed instead of 0.
		switch(type) {
		case STREAK_FX_TYPE.VERTICAL:
		case STREAK_FX_TYPE.HORISONTAL:
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_VH, 0f);
			break;
		case STREAK_FX_TYPE.SURROUND:
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_S, 0f);
			break;
		case STREAK_FX_TYPE.COLOR:
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_CB, 0f);
			break;
		case STREAK_FX_TYPE.GRANDCROSS:
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_VH, 0f);
			AudioManager.inst.PlayBoardSfx(BOARD_SFX.BOMB_S, 0.274f);
			break;
		}
	}

	public void PlayFruitFX(int type, float x, float y, bool slice = true) {
		if(fruitFxPool == null) {
			fruitFxPool = PoolManager.Pools.Create("fruitFx");
			fruitFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			fruitFxPool.transform.localScale = Vector3.one;
		}

		// Type is a raw index here, so it must be within fruitFxPrefabs.
		Transform prefab = fruitFxPrefabs[type];
		if(!fruitCheck.Contains(type)) {
			fruitCheck.Add(type);
			PrefabPool prefabPool = new PrefabPool(prefab);
			fruitFxPool.CreatePrefabPool(prefabPool);
		}

		Vector3 pos = prefab.position;
		pos.x = x;
		// The splash is lowered in proportion to app scale; for example, APP_SCALE 2 puts it 60
		// units below y.
		pos.y = y - Main.APP_SCALE * 30f;
		pos.z = -2;
		Transform p = fruitFxPool.Spawn(prefab, pos, Quaternion.identity);
		p.localScale = new Vector3(0.55f, 0.55f, 1);
		// A speed between 0.5 and 1 is shared by the top and bottom splat so both halves stay in
		// step.
		float speed = 0.5f + Random.value * 0.5f;
		p.FindChild("Splash").FindChild("SpriteTop").animation["SplatLarge"].speed = speed;
		p.FindChild("Splash").FindChild("SpriteBot").animation["SplatLarge"].speed = speed;
		p.FindChild("Splash").FindChild("SpriteTop").animation.Play();
		p.FindChild("Splash").FindChild("SpriteBot").animation.Play();

		// Random splash size between 1 and 1.4 and a random spin of up to 360 degrees give each
		// splash a different look.
		float scale = 1f + Random.value * 0.4f;
		float rotate = Random.value * 360;

		Transform splash = p.FindChild("Splash");
		splash.transform.localScale = new Vector3(scale, scale, 1);
		splash.transform.Rotate(Vector3.forward * rotate);

		// With slice set, the two fruit halves are shown and their fall restarted; otherwise only
		// the splash is visible.
		if(slice) {
			p.FindChild("Top").GetComponent<Falling>().reset();
			p.FindChild("Bot").GetComponent<Falling>().reset();
			p.FindChild("Top").renderer.enabled = true;
			p.FindChild("Bot").renderer.enabled = true;
		}
		else {
			p.FindChild("Top").renderer.enabled = false;
			p.FindChild("Bot").renderer.enabled = false;
		}
		
		p.parent = fruitFxPool.transform;
		fruits.Add(p);
	}

	public void PlayIceBreak(float x, float y) {
		if(iceFxPool == null) {
			iceFxPool = PoolManager.Pools.Create("iceFx");
			iceFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			iceFxPool.transform.localScale = Vector3.one;
		}

		Transform prefab = iceFxPrefabs[0];
		if(!iceCheck.Contains(0)) {
			iceCheck.Add(0);
			PrefabPool prefabPool = new PrefabPool(prefab);
			iceFxPool.CreatePrefabPool(prefabPool);
		}

		Vector3 pos = prefab.position;
		pos.x = x;
		// Ice sits 35 units times app scale below y, slightly lower than the fruit offset.
		pos.y = y - Main.APP_SCALE * 35f;
		pos.z = -2;
		Transform p = iceFxPool.Spawn(prefab, pos, Quaternion.identity);
		p.localScale = new Vector3(0.5f, 0.5f, 1);
		// All four shards must be reset, since Update waits for every one of them to fall below
		// -1000.
		p.FindChild("ice1").GetComponent<Falling>().reset();
		p.FindChild("ice2").GetComponent<Falling>().reset();
		p.FindChild("ice3").GetComponent<Falling>().reset();
		p.FindChild("ice4").GetComponent<Falling>().reset();

		p.parent = iceFxPool.transform;
		ices.Add(p);
	}

	/// <summary>
	/// Draws one spark stretched and rotated from the start tile's scene object toward the end
	/// tile's.
	/// </summary>
	public void PlaySparkEffect(NormalBoardTile startTile, NormalBoardTile endTile) {
		var _startTileObj = startTile.TileSceneObject.transform;
		var _endTileObj = endTile.TileSceneObject.transform;

		var _startPos = _startTileObj.position;
		var _endPos = _endTileObj.position;


		
		if(sparkFxPool == null) {
			sparkFxPool = PoolManager.Pools.Create("sparkFx");
			sparkFxPool.transform.parent = SceneManager.inst.currentScene.transform;
			sparkFxPool.transform.localScale = Vector3.one;
		}
		
		Transform prefab = sparkFxPrefabs[0];
		if(!sparkCheck.Contains(0)) {
			sparkCheck.Add(0);
			PrefabPool prefabPool = new PrefabPool(prefab);
			sparkFxPool.CreatePrefabPool(prefabPool);
		}


		Vector3 pos = prefab.position;
		pos.x = _startPos.x;
		pos.y = _startPos.y;
		pos.z = -2;
		Transform p = sparkFxPool.Spawn(prefab, pos, Quaternion.identity);
		// Length is measured in board grid units, while the angle below uses world positions; for
		// example, tiles (0,0) and (3,4) give a distance of 5 and so an x-scale of 5.
		float distance = Mathf.Sqrt(Mathf.Pow((endTile.PositionInBoard.x - startTile.PositionInBoard.x), 2) + Mathf.Pow((endTile.PositionInBoard.y- startTile.PositionInBoard.y), 2));
		p.FindChild("Sprite").GetComponent<tk2dAnimatedSprite>().Play("run");
		p.localScale = new Vector3(distance, 1, 1);
		float angle = Mathf.Atan2(_endPos.y - _startPos.y, _endPos.x - _startPos.x);
		// Atan2 returns radians, which are converted to degrees; an end tile straight above the
		// start gives π/2, or 90 degrees.
		p.Rotate(Vector3.forward * (angle * 180 / Mathf.PI));

		p.parent = sparkFxPool.transform;
		sparks.Add(p);
	}
}
