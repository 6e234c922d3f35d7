/*
 * Holds a list of dialogue strings; the constructor leaves the list null.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialDialogues
{
    public List<string> Dialogues;

    public TutorialDialogues()
    {
    }
}
