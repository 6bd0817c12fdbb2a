/*
 * Shows the handler's state, progress and outcome, polling it each frame and colouring the
 * background once a run completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeterminismTestUI : MonoBehaviour
{
    public DeterminismTestHandler handler;
    [Space]
    public Image backgroundImg;
    public Image progressFillBarImg;
    public Text progressText;
    [Space]
    public Text stateText;
    public Text infoText;
    [Space]
    public Color successColor;
    public Color failureColor;

    // Start is called before the first frame update
    void Start()
    {
        // Sets the starting text and an empty bar before the first Update.
        stateText.text = handler.state.ToString();
        infoText.text = "";
        progressText.text = "0%";
        progressFillBarImg.fillAmount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        stateText.text = handler.state.ToString();
        // Truncates to a whole percent, so a progress of 0.999 shows 99%.
        progressText.text = (int)(handler.progress * 100) + "%";
        progressFillBarImg.fillAmount = handler.progress;

        if (handler.state == DeterminismTestState.CompleteFailed)
        {
            // For a frame 0 mismatch the handler reports frame -1.
            infoText.text = $"Frame Failed: {handler.failedFrame} Checksum: {handler.failedChecksum}";
            stateText.text += " :'(";
            backgroundImg.color = failureColor;
        }
        else if (handler.state == DeterminismTestState.CompletePassed || handler.state == DeterminismTestState.CompleteRecording)
        {
            stateText.text += " :)";
            backgroundImg.color = successColor;
        }
    }
}
