/*
 * Holds string constants naming games, with NullGame meaning no game.
 */
using System;

namespace PWClientLogic
{
	public class GameName
	{
		//game name
		public const String NullGame = "NullGame";
		public const String Slot = "Slot";
		public const String Block = "Block";

	}
}
