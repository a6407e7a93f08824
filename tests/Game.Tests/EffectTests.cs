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
		string root = Resources.root;
		Resources.root = Path.Combine(Path.GetTempPath(), "vfx-" + Guid.NewGuid().ToString("N"));
		string name = "Test" + Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(Path.Combine(Resources.root, "VFX/Emitters"));
		File.WriteAllText(Path.Combine(Resources.root, "VFX/Emitters", name + ".json"), desc);
		try
		{
			VFXEffectManager.Instance.Shutdown();
			VFXEffectManager.Instance.Initialize();
			VFXEmitter emitter = VFXEffectManager.Instance.PlayEmitterEffect(name, id, "Default", Vector3.zero, 0.0f, finished, "arg");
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
			VFXEffectManager.Instance.Update(0.125f);
		}
	}

	[Fact]
	public void EmitterEmitsAtItsRateAndParticlesDieAtTheEndOfTheirLife()
	{
		object finished = null;
		Mesh mesh;
		VFXEmitter emitter = PlayEmitter("{ \"type\": \"VFXEmitterDesc\", \"EmitRate\": 8, \"Duration\": 1, \"ParticleLife\": 0.5 }", 1, arg => finished = arg, out mesh);

		Run(3);
		Assert.Equal(3, Live(mesh));
		// From half a second on, one particle dies each step as one is born.
		Run(5);
		Assert.Equal(4, Live(mesh));
		// Emission has stopped; the rest die one a step.
		Run(1);
		Assert.Equal(3, Live(mesh));
		Run(2);
		Assert.Equal(1, Live(mesh));
		Assert.Null(finished);
		Run(1);
		Assert.Equal(0, Live(mesh));
		Assert.Equal("arg", finished);
		Assert.Null(emitter.EmitterMesh);
		VFXEffectManager.Instance.Shutdown();
	}

	[Fact]
	public void AttractorPullsParticlesAndKillEndsThemAtOnce()
	{
		object finished = null;
		Mesh mesh;
		VFXEmitter emitter = PlayEmitter("{ \"type\": \"VFXEmitterDesc\", \"EmitSpace\": \"World\", \"EmitRate\": 8, \"Duration\": 0, \"ParticleLife\": 10 }", 5, arg => finished = arg, out mesh);

		VFXEffectManager.Instance.ActivateAttractor(5, new Vector3(0, 10, 0), 1.0f, 0.0f);
		Run(4);
		Assert.Equal(4, Live(mesh));
		// The oldest particle, in the last live slot, has moved towards the attractor.
		Assert.True(mesh.vertices[3].y > 0.0f);
		// A looping emitter lives until it is killed.
		Run(80);
		Assert.Null(finished);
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
		EffectManager effects = new EffectManager();

		Effect clash = effects.PlayEffect("VFX/Emitters/ClashSystem", Vector3.zero, Quaternion.identity);
		Effect stamina = effects.PlayEffect("VFX/Buffs/StaminaEffect");
		Assert.Equal(Effect.EffectLocation.CENTER, stamina.Location);
		effects.Update();

		Assert.False(clash.gameObject.activeSelf);
		Assert.False(effects.IsPlayingEffect("VFX/Emitters/ClashSystem"));
		Assert.Same(clash, effects.PlayEffect("VFX/Emitters/ClashSystem"));
		Assert.True(stamina.gameObject.activeSelf);
		Assert.True(effects.IsPlayingEffect("VFX/Buffs/StaminaEffect"));
		stamina.Kill();
		Assert.Same(stamina, effects.PlayEffect("VFX/Buffs/StaminaEffect"));
	}

	[Fact]
	public void FeedbackTextShowsItsValueAndKillsItselfAfterItsTime()
	{
		PlayerLoop.Reset();
		EffectManager effects = new EffectManager();
		bool done = false;

		FeedbackText text = effects.PlayEffect("VFX/UI/PerfectAttackFeedback", null, null, null, () => done = true) as FeedbackText;
		text.SetNumberValue("86%");
		Assert.Contains("\"86%\"", PlayerLoop.Look());

		PlayerLoop.Wait(1.0f);
		effects.Update();
		Assert.True(text.gameObject.activeSelf);
		Assert.False(done);
		PlayerLoop.Wait(0.1f);
		Assert.False(text.gameObject.activeSelf);
		Assert.True(done);
		Assert.Same(text, effects.PlayEffect("VFX/UI/PerfectAttackFeedback"));
	}
}
