/*
 * Shows a short-lived overlay that compares the two players' attacks after an exchange, tinting
 * each side's background by winner and, for dominance results, showing rounded dominance numbers.
 * Show fills in the labels and panels, picks the colours, fades the canvas group in over 0.2 s and
 * then calls HideAnimated. HideAnimated schedules a 1.2 s fade-out after a delay, and that
 * fade-out ends in Hide. Show, HideAnimated, Hide and CancelTweens share the two tween fields, so
 * each new call can stop any fade still running before it starts its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatHitDisplay : MonoBehaviour
{
    /// <summary>
    /// Show gives Beat, Dominance and Unopposed their own branches, though Beat becomes Unopposed
    /// when either attack is Bash; None, Draw and any other value fall to the branch that names
    /// both attacks with no dominance panels.
    /// </summary>
    public enum HitResultType
    {
        None,
        Beat,
        Dominance,
        Draw,
        Unopposed
    }

    /// <summary>
    /// None leaves both backgrounds at neutralColor; PlayerOne or PlayerTwo gives that side
    /// winColor and the other side loseColor, whatever the result type.
    /// </summary>
    public enum Winner
    {
        None,
        PlayerOne,
        PlayerTwo
    }

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Text playerOneAttackLabel;

    [SerializeField]
    private Text playerTwoAttackLabel;

    [SerializeField]
    private Graphic playerOneAttackBackground;

    [SerializeField]
    private Graphic playerTwoAttackBackground;

    [SerializeField]
    private Color winColor = Color.red;

    [SerializeField]
    private Color loseColor = Color.gray;

    [SerializeField]
    private Color neutralColor = Color.white;

    [SerializeField]
    private GameObject playerOneDominancePanel;

    [SerializeField]
    private GameObject playerTwoDominancePanel;

    [SerializeField]
    private Text playerOneDominanceLabel;

    [SerializeField]
    private Text playerTwoDominanceLabel;

    /// <summary>
    /// Fade-in started by Show; kept so CancelTweens and the fade-out's onStart can stop it.
    /// </summary>
    private LTDescr canvasAlphaTween;
    /// <summary>
    /// Fade-out from HideAnimated; each call cancels the previous one before replacing it.
    /// </summary>
    private LTDescr hideTween;


    private void Awake()
    {
        // Starts transparent, so nothing is visible before the first Show.
        this.canvasGroup.alpha = 0f;
    }

    /// <summary>
    /// Shows the beat result animation
    /// </summary>
    public void Show(HitResultType resultType, Winner winner, Attack.Type p1Attack, Attack.Type p2Attack, float p1Dominance = 0f, float p2Dominance = 0f)
    {
        // With combat info turned off, the call changes nothing, and a display that is already
        // fading carries on.
        if (!Player.GetPlayerData().enableCombatInfo)
            return;


        //cancel animations
        CancelTweens();

        //hide quickly to restart fade in
        this.canvasGroup.alpha = 0f;

        //fade in result
        this.canvasAlphaTween = LeanTween.alphaCanvas(this.canvasGroup, 1f, 0.2f);

        // The Bash check runs before the layout branches, so a Beat involving Bash is laid out as
        // Unopposed: only the winner's attack is named and the other label shows "-".
        if (resultType == HitResultType.Beat)
        {
            if (p1Attack == Attack.Type.Bash || p2Attack == Attack.Type.Bash) //Bash should never trigger a "beat" result, it will be a different type
                resultType = HitResultType.Unopposed;
        }

        Color p1Color = this.neutralColor;
        Color p2Color = this.neutralColor;

        if (winner == Winner.PlayerOne)
        {
            p1Color = winColor;
            p2Color = loseColor;
        }
        else if (winner == Winner.PlayerTwo)
        {
            p1Color = loseColor;
            p2Color = winColor;
        }

        //set colors
        this.playerOneAttackBackground.CrossFadeColor(p1Color, 0.15f, true, true);
        this.playerTwoAttackBackground.CrossFadeColor(p2Color, 0.15f, true, true);

        if (resultType == HitResultType.Beat)
        {
            //set content
            this.playerOneAttackLabel.text = Attack.GetShortName(p1Attack);
            this.playerTwoAttackLabel.text = Attack.GetShortName(p2Attack);

            this.playerOneAttackLabel.enabled = true;
            this.playerTwoAttackLabel.enabled = true;

            this.playerOneDominancePanel.SetActive(false);
            this.playerTwoDominancePanel.SetActive(false);
        }
        else if (resultType == HitResultType.Dominance)
        {
            //set content
            this.playerOneAttackLabel.text = Attack.GetShortName(p1Attack);
            this.playerTwoAttackLabel.text = Attack.GetShortName(p2Attack);

            // Mathf.RoundToInt rounds halves to the even integer, so 72.5 shows "72" and 73.5
            // shows "74".
            this.playerOneDominanceLabel.text = Mathf.RoundToInt(p1Dominance).ToString();
            this.playerTwoDominanceLabel.text = Mathf.RoundToInt(p2Dominance).ToString();

            this.playerOneDominancePanel.SetActive(true);
            this.playerTwoDominancePanel.SetActive(true);
        }
        else if (resultType == HitResultType.Unopposed)
        {
            this.playerOneDominancePanel.SetActive(false);
            this.playerTwoDominancePanel.SetActive(false);

            // Any winner other than PlayerOne, including None, takes the else branch and names
            // player two's attack.
            if (winner == Winner.PlayerOne)
            {
                this.playerOneAttackLabel.text = Attack.GetShortName(p1Attack);
                this.playerTwoAttackLabel.text = "-";
            }
            else //player 2 won
            {
                this.playerTwoAttackLabel.text = Attack.GetShortName(p2Attack);
                this.playerOneAttackLabel.text = "-";
            }
        }
        else //other result types (a draw) show both attacks and hide the dominance panels
        {
            this.playerOneAttackLabel.text = Attack.GetShortName(p1Attack);
            this.playerTwoAttackLabel.text = Attack.GetShortName(p2Attack);

            this.playerOneDominancePanel.SetActive(false);
            this.playerTwoDominancePanel.SetActive(false);
        }

        //hide after some time
        this.HideAnimated(3f);
    }

    /// <summary>
    /// Hides the combat result smoothly
    /// </summary>
    /// <param name="delay">Delay in seconds</param>
    public void HideAnimated(float delay = 0f)
    {
        if (this.hideTween != null)
            LeanTween.cancel(this.hideTween.uniqueId);

        // Timeline from Show: the fade-in reaches full alpha at 0.2 s, the 3 s delay holds it, and
        // alpha reaches 0 at 4.2 s.
        this.hideTween = LeanTween.alphaCanvas(this.canvasGroup, 0f, 1.2f);
        this.hideTween.delay = delay;
        // The fade-in is cancelled only when the fade-out actually begins, so with a delay shorter
        // than 0.2 s the two tweens do not fight over alpha.
        this.hideTween.onStart = delegate ()
        {
            if (this.canvasAlphaTween != null)
                LeanTween.cancel(this.canvasAlphaTween.uniqueId);
        };
        // On completion, Hide cancels both tweens and pins alpha at 0.
        this.hideTween.onComplete = delegate ()
        {
            this.Hide();
        };
    }

    /// <summary>
    /// Hides the combat result, immediately
    /// </summary>
    public void Hide()
    {
        CancelTweens();

        this.canvasGroup.alpha = 0f;
    }

    /// <summary>
    /// Stops the fade-out and then the fade-in by their LeanTween unique ids; either field is null
    /// until its tween is first created.
    /// </summary>
    private void CancelTweens()
    {
        if (this.hideTween != null)
            LeanTween.cancel(this.hideTween.uniqueId);

        if (this.canvasAlphaTween != null)
            LeanTween.cancel(this.canvasAlphaTween.uniqueId);
    }
}
