/*
 * Provides a developer console that the backquote key toggles. It accepts one command, set_ip,
 * which stores the server address under the ipadd PlayerPrefs key. After a change, it echoes the
 * resulting address, the scripts path and the WebSocket address from Constants.InferWebsocketAdd
 * as message lines added under m_consoleMessagePool.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleManager : MonoBehaviour
{
    public Text m_commandText;
    public GameObject m_consoleMessage;

    public Transform m_consoleMessagePool;
    public GameObject m_console;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.BackQuote))
        {
            m_console.SetActive(!(m_console.activeSelf));
            SFXManagerGamePlay.current.ButtonClickSFX();
        }    
    }

    public void InputCommand()
    {
        // Split() with no arguments splits on whitespace. An empty line gives one empty word and
        // falls through to "Command not found", and two spaces in a row give an empty second word,
        // which then fails the http check.
        string[] commandList = m_commandText.text.Split();

        switch(commandList[0])
        {
            case "set_ip":
                if(commandList.Length < 2)
                {
                    SpawnConsoleMessage("IP Address must start with https or http");
                    return;
                }
                if(commandList[1].Trim() == "default")
                {
                    // Deleting the key makes GetString below fall back to its built-in address.
                    PlayerPrefs.DeleteKey("ipadd");
                }
                else
                {
                    // The address is lowercased and a single trailing slash is dropped, while a
                    // second trailing slash would stay. Only the http prefix is checked, so both
                    // http and https pass.
                    string address = commandList[1].ToLowerInvariant();
                    if(address.EndsWith("/"))
                    {
                        address = address.Substring(0, address.Length - 1);
                    }

                    if(!address.StartsWith("http"))
                    {
                        SpawnConsoleMessage("IP Address must start with https or http");
                        // Early returns skip clearing the input and skip the PlayerPrefs.Save call
                        // at the end.
                        return;
                    }
                    PlayerPrefs.SetString("ipadd", address);
                    
                }
                

                var ipadd = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");

                SpawnConsoleMessage("IP Set to " + ipadd + ";" );

                // The built-in address uses a different scripts path from custom addresses.
                if (ipadd == "http://203.0.113.10")
                {
                    SpawnConsoleMessage("Scripts: " + ipadd + "/game/cofn;");
                }
                else
                {
                    SpawnConsoleMessage("Scripts: " + ipadd + "/cofn;");
                }

                SpawnConsoleMessage("WebSocket: " + Constants.InferWebsocketAdd(ipadd) + ";");

                m_commandText.GetComponentInParent<InputField>().text = "";
            break;
            default:
                SpawnConsoleMessage("Command not found");
                break;

        }

        // Preferences are saved after every command that reaches this point, including unknown
        // ones.
        PlayerPrefs.Save();
    }

    private void SpawnConsoleMessage(string message)
    {
        GameObject consoleMessage = Instantiate(m_consoleMessage);

        consoleMessage.GetComponent<Text>().text = message;
        // SetParent keeps the world position by default, which can change the local scale, so
        // localScale is reset to one afterwards.
        consoleMessage.transform.SetParent(m_consoleMessagePool);
        consoleMessage.GetComponent<RectTransform>().localScale = Vector3.one;
    }
}
