/*
 * Test dialog that loads a spirit prefab from Resources under "Spirits/" plus spiritName. It calls
 * MoveBy with a 100-unit downward offset on Initialize and SlideUp with 100 on Enter.
 */
using UnityEngine;

public class TestSpiritDialog : DialogController
{
	private GameObject spirit;

	public string spiritName;
	public bool invert;

	private GameObject spiritInstance;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		MoveBy (gameObject, new Vector3(0.0f, -100.0f, 0.0f));

		spirit = Resources.Load<GameObject>("Spirits/" + spiritName);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		SlideUp (gameObject, 100.0f, 1.0f, "EndAnimation", 0.0f);

		this.Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		this.Exited();
	}

	public void TestTheSpiritButton()
	{
	}
}
