/*
 * Exposes a public string handler with an empty body, so calling it has no effect.
 */
using UnityEngine;
using TMPro;
 
public class Chat_InputField : MonoBehaviour
{
    public void chatOnValue(string theString)
    {

    }
}
