// The state of the game (Game.State) and of a fight (Combat.state).
public enum Gamestate {
	Intro,
	Play,
	Over,
	Uninteractive
}
