/*
 * Tests the particle emitters, pooled effects, feedback text, audio cues, music tracks and trails,
 * each stepped by hand. PlayEmitter writes an emitter description to a temporary Resources folder
 * under a unique name, restarts the VFX manager and plays that description. It hands back the
 * mesh, because the emitter drops its mesh reference when it ends. Run steps the manager by 0.125
 * s, so an emit rate of 8 gives one particle per step. Live counts particles as the mesh colours
 * whose alpha is above zero. FreshAudio and Cue build a new audio manager and cues in code,
 * without assets.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTests
{
	// Plays one emitter from a description written to a fresh Resources folder, with a fresh
	// effect manager, and steps it by hand.
	static VFXEmitter PlayEmitter(string desc, int id, VFXFinishedDelegate finished, out Mesh mesh)
	{
		PlayerLoop.Reset();
		// Resources.root is swapped for a unique temp folder and restored in the finally block,
		// even if playing throws. The unique description name means no earlier file of the same
		// name can be found.
		string root = Resources.root;
		Resources.root = Path.Combine(Path.GetTempPath(), "vfx-" + Guid.NewGuid().ToString("N"));
		string name = "Test" + Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(Path.Combine(Resources.root, "VFX/Emitters"));
		File.WriteAllText(Path.Combine(Resources.root, "VFX/Emitters", name + ".json"), desc);
		try
		{
			// Shutdown before Initialize gives every play a manager with no emitters left over
			// from another test.
			VFXEffectManager.Instance.Shutdown();
			VFXEffectManager.Instance.Initialize();
			// The last argument, "arg", is what the finish delegate later receives, as the first
			// two tests assert.
			VFXEmitter emitter = VFXEffectManager.Instance.PlayEmitterEffect(name, id, "Default", Vector3.zero, 0.0f, finished, "arg");
			// The mesh is captured now because EmitterMesh becomes null once the emitter ends,
			// while the tests still read the mesh after that.
			mesh = emitter.EmitterMesh.mMesh;
			return emitter;
		}
		finally
		{
			Resources.root = root;
		}
	}

	static int Live(Mesh mesh)
	{
		return mesh.colors.Count(c => c.a > 0.0f);
	}

	static void Run(int steps)
	{
		for (int i = 0; i < steps; i++)
		{
			// 0.125 s is one eighth of a second, so at EmitRate 8 each step emits one particle. A
			// life of 0.5 s then lasts 4 steps.
			VFXEffectManager.Instance.Update(0.125f);
		}
	}

	[Fact]
	public void EmitterEmitsAtItsRateAndParticlesDieAtTheEndOfTheirLife()
	{
		object finished = null;
		Mesh mesh;
		VFXEmitter emitter = PlayEmitter("{ \"type\": \"VFXEmitterDesc\", \"EmitRate\": 8, \"Duration\": 1, \"ParticleLife\": 0.5 }", 1, arg => finished = arg, out mesh);

		// Three steps give three births and no deaths yet.
		Run(3);
		Assert.Equal(3, Live(mesh));
		// From half a second on, one particle dies each step as one is born.
		Run(5);
		Assert.Equal(4, Live(mesh));
		// Emission has stopped; the rest die one a step.
		Run(1);
		Assert.Equal(3, Live(mesh));
		// Two more steps leave one particle. finished stays null while any particle lives.
		Run(2);
		Assert.Equal(1, Live(mesh));
		Assert.Null(finished);
		// The last particle dies, the delegate gets "arg", and the emitter releases its mesh.
		Run(1);
		Assert.Equal(0, Live(mesh));
		Assert.Equal("arg", finished);
		Assert.Null(emitter.EmitterMesh);
		// Shutting down keeps this emitter out of the shared manager the next test uses.
		VFXEffectManager.Instance.Shutdown();
	}

	[Fact]
	public void AttractorPullsParticlesAndKillEndsThemAtOnce()
	{
		object finished = null;
		Mesh mesh;
		// A Duration of 0 makes the emitter loop. World emit space and a 10 s life keep every
		// particle alive and measurable in world coordinates.
		VFXEmitter emitter = PlayEmitter("{ \"type\": \"VFXEmitterDesc\", \"EmitSpace\": \"World\", \"EmitRate\": 8, \"Duration\": 0, \"ParticleLife\": 10 }", 5, arg => finished = arg, out mesh);

		// The attractor is bound to emitter id 5 and placed 10 units above the origin.
		VFXEffectManager.Instance.ActivateAttractor(5, new Vector3(0, 10, 0), 1.0f, 0.0f);
		Run(4);
		Assert.Equal(4, Live(mesh));
		// The oldest particle, in the last live slot, has moved towards the attractor.
		Assert.True(mesh.vertices[3].y > 0.0f);
		// A looping emitter lives until it is killed.
		Run(80);
		Assert.Null(finished);
		// The kill must end the emitter within one step, even though its particles still have life
		// left.
		VFXEffectManager.Instance.KillEmitter(5, true);
		Run(1);
		Assert.Equal("arg", finished);
		Assert.Null(emitter.EmitterMesh);
		VFXEffectManager.Instance.Shutdown();
	}

	[Fact]
	public void OneShotEffectEndsByItselfAndBuffEffectWaitsForKill()
	{
		PlayerLoop.Reset();
		// A new EffectManager, rather than the shared instance, gives an empty pool.
		EffectManager effects = new EffectManager();

		Effect clash = effects.PlayEffect("VFX/Emitters/ClashSystem", Vector3.zero, Quaternion.identity);
		Effect stamina = effects.PlayEffect("VFX/Buffs/StaminaEffect");
		Assert.Equal(Effect.EffectLocation.CENTER, stamina.Location);
		// A single Update must be enough for the one-shot effect to finish, while the buff effect
		// stays on.
		effects.Update();

		Assert.False(clash.gameObject.activeSelf);
		Assert.False(effects.IsPlayingEffect("VFX/Emitters/ClashSystem"));
		// Once the one-shot is inactive, playing the same path returns the same pooled object
		// instead of a new one.
		Assert.Same(clash, effects.PlayEffect("VFX/Emitters/ClashSystem"));
		Assert.True(stamina.gameObject.activeSelf);
		Assert.True(effects.IsPlayingEffect("VFX/Buffs/StaminaEffect"));
		stamina.Kill();
		// After Kill, the buff's object returns to the pool and is handed out again.
		Assert.Same(stamina, effects.PlayEffect("VFX/Buffs/StaminaEffect"));
	}

	[Fact]
	public void FeedbackTextShowsItsValueAndKillsItselfAfterItsTime()
	{
		PlayerLoop.Reset();
		EffectManager effects = new EffectManager();
		bool done = false;

		// Only the finish callback is passed. It sets done once the text has removed itself.
		FeedbackText text = effects.PlayEffect("VFX/UI/PerfectAttackFeedback", null, null, null, () => done = true) as FeedbackText;
		text.SetNumberValue("86%");
		// Look prints UI text values in quotes, so the number set appears as "86%".
		Assert.Contains("\"86%\"", PlayerLoop.Look());

		// After 1.0 s the text is still on. It is gone 0.1 s later with no Update call, so its
		// lifetime falls between 1.0 and 1.1 s and runs on the player loop.
		PlayerLoop.Wait(1.0f);
		effects.Update();
		Assert.True(text.gameObject.activeSelf);
		Assert.False(done);
		PlayerLoop.Wait(0.1f);
		Assert.False(text.gameObject.activeSelf);
		Assert.True(done);
		Assert.Same(text, effects.PlayEffect("VFX/UI/PerfectAttackFeedback"));
	}

	// A fresh audio manager, as a new start has.
	static AudioManager FreshAudio()
	{
		PlayerLoop.Reset();
		// The private static s_Instance is cleared by reflection, so Instance builds a new
		// manager.
		typeof(AudioManager).GetField("s_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		AudioManager.Instance.Initialize();
		return AudioManager.Instance;
	}

	static AudioCue Cue(int loops, int startClip, int endClip, params string[] clips)
	{
		// Each clip description ends at 100. The loops and start and end indices refer to
		// positions in the clip array.
		AudioCue cue = (AudioCue)ScriptableObject.CreateInstance(typeof(AudioCue));
		cue.mLoops = loops;
		cue.mStartClip = startClip;
		cue.mEndClip = endClip;
		cue.mClipDescs = clips.Select(c => new AudioCue.AudioCueClipDesc { mClipName = c, mEnd = 100 }).ToArray();
		return cue;
	}

	[Fact]
	public void AudioCueThatFailsItsChecksIsDroppedAndPassedOverByName()
	{
		AudioManager audio = FreshAudio();
		// A cue with no clips and -1 start and end indices is expected to fail its checks.
		audio.PlayCue(Cue(0, -1, -1), 0, null, true);

		// Asking for a missing cue by name returns id 0, and stopping it must not throw. A valid
		// cue played afterwards must still play.
		Assert.Equal(0, audio.PlayCue("Audio/Cues/Missing"));
		audio.StopCue("Audio/Cues/Missing");
		audio.Update(0.05f);
		Assert.True(audio.IsCuePlaying(audio.PlayCue(Cue(0, -1, -1, "A"), 0, null, false)));
	}

	[Fact]
	public void AudioCuePlaysItsStartThenItsEndClipEachTimeWhereItsObjectIs()
	{
		AudioManager audio = FreshAudio();
		// Two loops, starting on clip 0 ("Start") and ending on clip 1 ("End").
		AudioCue cue = Cue(2, 0, 1, "Start", "End");
		Transform blade = new GameObject("Blade").transform;
		blade.position = new Vector3(10, 0, 0);
		GameObject tip = new GameObject("Tip");
		tip.transform.SetParent(blade, false);
		tip.transform.localPosition = new Vector3(1, 0, 0);

		// The second play reuses the first one's pooled sources.
		for (int play = 0; play < 2; play++)
		{
			int id = audio.PlayCue(cue, 0, tip, false);
			// The cue's source is read as the first child of the "Audio" object.
			AudioSource source = GameObject.Find("Audio").transform.GetChild(0).GetComponent<AudioSource>();
			Assert.Equal("Start", source.clip.name);
			// Tip sits 1 unit from a blade at x = 10, so the source must be placed at its world
			// position, (11, 0, 0).
			Assert.True(source.transform.position == new Vector3(11, 0, 0));
			// 0.15 s in, the cue has moved on to its end clip. A further 0.15 s and it is no
			// longer playing.
			for (int i = 0; i < 3; i++) audio.Update(0.05f);
			Assert.Equal("End", source.clip.name);
			for (int i = 0; i < 3; i++) audio.Update(0.05f);
			Assert.False(audio.IsCuePlaying(id));
		}
	}

	[Fact]
	public void MusicKeepsItsVolumeThroughMuteAndNewTracksAndPlaysAgainAfterAStop()
	{
		PlayerLoop.Reset();
		MusicManager music = MusicManager.Instance;
		music.Play("Theme_General", false);
		// The volume is set while the first track plays, and the new track must take it.
		music.Volume = 0.5f;
		music.Play("Theme_Battle", false);
		AudioSource battle = music.transform.Find("MusicTrack(Theme_Battle)").GetComponent<AudioSource>();
		Assert.Equal(0.5f, battle.volume);

		music.Mute = true;
		PlayerLoop.Wait(1);
		music.Mute = false;
		PlayerLoop.Wait(1);
		// Muting and then unmuting, with fades between, must bring the volume back to 0.5 within
		// two decimals.
		Assert.Equal(0.5f, battle.volume, 2);

		// Played again while it fades out, the track starts anew.
		music.Stop();
		PlayerLoop.Wait(0.1f);
		music.Play("Theme_Battle");
		PlayerLoop.Wait(2);
		// After the stop and the replay, exactly one track source remains, and it has the kept
		// volume.
		AudioSource track = Assert.Single(music.GetComponentsInChildren<AudioSource>());
		Assert.Equal(0.5f, track.volume, 2);
	}

	[Fact]
	public void EffectsPlayAgainAfterTheSceneTookTheirRoots()
	{
		PlayerLoop.Reset();
		// An effect is played and an emitter run to its end through the shared managers, so both
		// hold pooled roots before the scene is reset.
		EffectManager.Instance.PlayEffect("VFX/Emitters/ClashSystem", Vector3.zero, Quaternion.identity);
		EffectManager.Instance.Update();
		Mesh mesh;
		VFXEmitter first = PlayEmitter("{ \"type\": \"VFXEmitterDesc\", \"EmitRate\": 8, \"Duration\": 0.25, \"ParticleLife\": 0.25 }", 1, null, out mesh);
		string name = first.EmitterDesc.DescName;
		Run(8);
		Assert.Null(first.EmitterMesh);

		// A new scene: every object of the last one is gone.
		PlayerLoop.Reset();
		Effect clash = EffectManager.Instance.PlayEffect("VFX/Emitters/ClashSystem");
		// Unity's bool test on the effect checks that its object has not been destroyed by the
		// reset.
		Assert.True(clash && clash.gameObject.activeInHierarchy);
		VFXEffectManager.Instance.Initialize();
		// The same description name is played again after Initialize, and the emitter's game
		// objects must exist anew.
		VFXEmitter again = VFXEffectManager.Instance.PlayEmitterEffect(name, 1, "Default", Vector3.zero, 0.0f, null, null);
		Assert.True(again.EmitterMesh.mGameObject && again.EmitterTransform.mGameObject);
		VFXEffectManager.Instance.Shutdown();
	}

	[Fact]
	public void EmitterPlayedByAFinishCallbackRunsToItsOwnEnd()
	{
		VFXEmitter first = null;
		object done = null;
		Mesh mesh;
		// The finish callback of emitter 2 plays emitter 3 from inside the manager's update. done
		// only receives "second" if that inner emitter runs to its own end.
		first = PlayEmitter("{ \"type\": \"VFXEmitterDesc\", \"EmitRate\": 8, \"Duration\": 0.25, \"ParticleLife\": 0.25 }", 2,
			arg => VFXEffectManager.Instance.PlayEmitterEffect(first.EmitterDesc.DescName, 3, "Default", Vector3.zero, 0.0f, a => done = a, "second"), out mesh);

		// A Duration and life of 0.25 s each fit well within 8 steps, that is 1 s, so the first
		// emitter is over.
		Run(8);
		Assert.Null(first.EmitterMesh);
		Run(8);
		Assert.Equal("second", done);
		VFXEffectManager.Instance.Shutdown();
	}

	[Fact]
	public void TrailFarFromTheOriginKeepsItsVerticesInItsBounds()
	{
		PlayerLoop.Reset();
		TrailManager trails = new TrailManager();
		trails.Initialize();
		Transform tip = new GameObject("Tip").transform;
		tip.position = new Vector3(30, 0, 0);
		// The tip starts 30 units from the origin along x.
		trails.CreateEmitter(tip, Vector3.zero, 0.04f, 0.5f, false, Color.white, Color.white);
		for (int i = 0; i < 10; i++)
		{
			// The tip moves 0.1 along z at each 0.02 s update.
			tip.position += new Vector3(0, 0, 0.1f);
			trails.Update(0.02f);
		}
		// UpdateRender builds the mesh read below.
		trails.UpdateRender();

		Mesh mesh = GameObject.Find("Trail(Clone)").GetComponent<MeshFilter>().sharedMesh;
		Assert.Contains(mesh.vertices, v => v.x > 29);
		// Vertices near x = 30 show the mesh holds positions far from the origin, and every one of
		// them must lie inside the mesh's bounds.
		Assert.All(mesh.vertices, v => Assert.True(mesh.bounds.Contains(v)));
	}
}
