/*
 * One hunt of HuntFactory, with the title and description the hunt menu shows and the rewards it
 * draws from by weight.
 */
public class Hunt {
	public string title;
	public string description;
	public HuntRewardContainer[] rewards;

	public Hunt(string title, string description, HuntRewardContainer[] rewards) {
		this.title = title;
		this.description = description;
		this.rewards = rewards;
	}
}
