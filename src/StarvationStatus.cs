/// <summary>
/// Each level turn, runs the base turn handling, prints a negative starvation console message only
/// for the player, then removes 2% of maximum health, e.g. 5 health at MaxHealth 250.
/// </summary>
public class StarvationStatus : CharacterStatus
{
	public StarvationStatus(StatusInfo info, Character character) : base(info, character)
	{
	}

	public StarvationStatus(StatusInfo info, int duration, Character character) : base(info, duration, character)
	{
	}

	public override void OnLevelTurn(Character character, out bool isDecayed)
	{
        base.OnLevelTurn(character, out isDecayed);
		if (character.IsPlayer)
		{
			UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_STARVATION", null, ConsoleMessageType.Negative), 0f);
		}
		character.Health -= 0.02f * character.MaxHealth;
	}
}
