/*
 * Each of the three handlers opens the shared dialog box with one, two or three callbacks. Every
 * callback only logs which button was pressed, so this exercises the different Create overloads.
 */
using UnityEngine;

public class TestDialogBox : MonoBehaviour
{
    public DialogBox dialogBox;

    public void OnTest1ButtonDialog()
    {
        dialogBox.Create("This is a test dialog box.", "Hello and welcome!", () => {
            Debug.Log("Okay button pressed");
        }, "", false);
    }

    public void OnTest2ButtonDialog()
    {
        dialogBox.Create("This is a test dialog box.", "Hello and welcome!", () => {
            Debug.Log("Okay button pressed");
        }, ()=> {
            Debug.Log("Cancel button pressed");
        }, "", "");
    }

    public void OnTest3ButtonDialog()
    {
        // The callbacks are given in the order other, okay, cancel, matching the "Other" label
        // passed after them.
        dialogBox.Create("This is a test dialog box.", "Hello and welcome!", () => {
            Debug.Log("Other button pressed");
        }, () => {
            Debug.Log("Okay button pressed");
        }, () => {
            Debug.Log("Cancel button pressed");
        }, "Other", "", "");
    }



}
