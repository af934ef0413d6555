using UnityEngine;
using Xunit;

// A door of the map opens for characters and closes after the last one leaves.
public class DoorTests : GameHost
{
	readonly CharacterState me;
	readonly Door door;
	readonly BoxCollider shape;

	public DoorTests()
	{
		MatchScene.Register();
		me = MatchScene.Enter(this).GetComponent<CharacterState>();
		door = SceneKit.Make<Door>("Door"); // placed in the map as the scene file would
		door.gameObject.AddComponent<Animator>();
		shape = door.gameObject.AddComponent<BoxCollider>();
		shape.size = new Vector3(2, 2, 0.2f);
		SceneKit.Set(door, "colliderToModify", shape);
		SceneKit.Activate();
	}

	bool Open
	{
		get { return door.GetComponent<Animator>().GetBool("IsOpen"); }
	}

	/// <summary>The physics step reports the collider inside the door's trigger for that long.</summary>
	void Stay(Collider inside, float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 30f)
		{
			door.gameObject.SendMessage("OnTriggerStay", inside);
			EngineHost.Frame();
		}
	}

	[Fact]
	public void ADoorOpensForACharacterAndClosesAfterItLeaves()
	{
		door.gameObject.SendMessage("OnTriggerEnter", me.GetComponent<Collider>());
		Assert.True(Open);
		EngineHost.RunFor(0.3f);
		Assert.Equal(new Vector3(1, 2, 0.2f), shape.size); // moved aside
		Stay(me.GetComponent<Collider>(), 2f);
		Assert.True(Open);
		EngineHost.RunFor(0.45f);
		Assert.True(Open);
		EngineHost.RunFor(0.6f);
		Assert.False(Open);
		EngineHost.RunFor(0.3f);
		Assert.Equal(new Vector3(2, 2, 0.2f), shape.size);
	}

	[Fact]
	public void OnlyCharactersOpenItAndItStaysOpenForTheLastOne()
	{
		GameObject ball = new GameObject("Ball");
		door.gameObject.SendMessage("OnTriggerEnter", ball.AddComponent<BoxCollider>());
		Assert.False(Open);

		EngineHost.RunFor(16f);
		CharacterState bot = MatchScene.Characters()[3];
		door.gameObject.SendMessage("OnTriggerEnter", me.GetComponent<Collider>());
		door.gameObject.SendMessage("OnTriggerEnter", bot.GetComponent<Collider>());
		Stay(me.GetComponent<Collider>(), 0.5f); // I walk through, the bot stays
		Stay(bot.GetComponent<Collider>(), 1.5f);
		Assert.True(Open);
		EngineHost.RunFor(1.05f);
		Assert.False(Open);

		door.gameObject.SendMessage("OnTriggerEnter", bot.GetComponent<Collider>());
		Assert.True(Open);
	}
}
