using UnityEngine;

/// <summary>
/// A row of the high-score table: its rank, the score and a highlight for the player's new score.
/// </summary>
public class UIHighScoreWidget : MonoBehaviour
{
	public UILabel rank;
	public UILabel score;
	public GameObject highlight;

	private int _highscore;
	private bool _highlighted;

	public int Highscore
	{
		get { return _highscore; }
		set
		{
			_highscore = value;
			score.text = TextFormatter.FormatScore(value);
		}
	}

	public bool Highlighted
	{
		get { return _highlighted; }
		set
		{
			_highlighted = value;
			highlight.SetActive(value);
		}
	}
}
