/*
 * NetworkClient posts each member's name, not its number, as the form field type.
 */
namespace NorlaNex.Network
{
	public enum Enum_NetMessageType
	{
		check_version,
		login,
		episode_progress_info,
		switch_episode,
		select_episode_slot,
		episode_startend,
		game_play_end,
		check_level_version,
		test_message,
	}
}
