/*
 * Shows one room's name, capacity and state, and sends a password join for that room. The trimmed
 * name is only for display; the full name is kept in fullRoomName because the request needs it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomInfoPanel : MonoBehaviour
{
    public Text roomNameText;

    public string fullRoomName;

    public InputField roomPasswordInput;
    public Text roomCapacityText;
    public Text roomStatusText;

    public void SetInfo(string roomName, int playerCount, int roomSize, bool isGameStarted)
    {
        fullRoomName = roomName;
        roomNameText.text = displayGameName(roomName);
        // The password field is cleared each time, so a password typed for an earlier room is not
        // sent for this one.
        roomPasswordInput.text = "";
        roomCapacityText.text = "Players: " + playerCount + "/" + roomSize;
        roomStatusText.text = isGameStarted ? "Game in progress" : "Waiting for players";
    }

    string displayGameName(string inputStr) {
        if (inputStr.Contains("_")) {
            string[] splitInput = inputStr.Split('_');
            if (splitInput[0].Length == 12) {
                return inputStr.Replace(splitInput[0] + "_", "");
            }
        }

        return inputStr;
    }

    public void JoinGame()
    {
        LobbyManager.current.JoinExistingGameWithPassword(fullRoomName, roomPasswordInput.text);
    }
}
