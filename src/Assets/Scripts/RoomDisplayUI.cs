/*
 * Shows a room's game settings in two panels of Unity UI controls, and turns the editable panel
 * back into a GameSettings object. SetGameSettings fills the read-only panel, highlighting each
 * chosen option and dimming the rest. SetGameSettingsAfterCreate fills the editable inputs with
 * the same values. SaveGameSettings checks the inputs with CanSaveSetting, writes them into the
 * shared m_gameSettings, hands that object to AdminLobbyManager.current and then redraws the
 * read-only panel through SetGameSettings. Options inside toggle groups are found by the
 * lowercased text of their child Text, so the labels on, off, random and self-input must match
 * exactly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomDisplayUI : MonoBehaviour
{
    /// <summary>
    /// The settings object last shown or created. SaveGameSettings writes the inputs into this same
    /// instance in place before passing it on, so one of the Set methods must have filled it first.
    /// </summary>
    public GameSettings m_gameSettings;
    public Text roomNameText;
    /// <summary>
    /// Holds the room name as passed in, before displayGameName trims it, so the panel can be
    /// redrawn with the full name after a save.
    /// </summary>
    private string fullRoomName;
    public Text passwordText;

    [Header("Game Settings Input")]
    public InputField roomSizeInput;
    public InputField EventsInput;
    public InputField startingGoldInput;
    public InputField startingIncomeInput;
    public InputField randomEventsInput;
    public InputField turnTimerInput;
    /// <summary>
    /// Its child toggles are labelled off, random and self-input, and the chosen label decides how
    /// RandomEvents is encoded.
    /// </summary>
    public ToggleGroup randomEventsSelfInput;
    /// <summary>
    /// One toggle per island, matched by index to GameSettings.IslandToggles.
    /// </summary>
    public Toggle[] islandToggleArr;
    /// <summary>
    /// Each group holds one power's on/off pair. Group i maps to BuildingPowers[i], and
    /// factionPowers group i maps to FactionPowers[i].
    /// </summary>
    public ToggleGroup[] buildingPowers;
    public ToggleGroup[] factionPowers;

    [Header("Game Settings ViewOnly")]
    public InputField roomSizeView;
    public InputField startingGoldView;
    public InputField startingIncomeView;
    public InputField randomEventsView;
    public InputField turnTimerView;
    public ToggleGroup randomEventsSelfView;
    public Toggle[] islandToggleView;
    public ToggleGroup[] buildingPowersView;
    public ToggleGroup[] factionPowersView;

    [Header("Game Settings References")]
    public Toggle[] factionPowersArr;
    public Toggle[] buildingPowersArr;

    /// <summary>
    /// Fills the read-only panel from gameSettings. A null or empty roomName makes it return before
    /// anything is changed, including m_gameSettings.
    /// </summary>
    public void SetGameSettings(GameSettings gameSettings,int roomSize,string roomName,string password)
    {
        if(string.IsNullOrEmpty(roomName)){
            return;
        }

        // Store the room name for later use
        fullRoomName = roomName;
        Debug.Log("Game Settings: " + gameSettings.RandomEvents);

        m_gameSettings = gameSettings;
        roomSizeView.text = roomSize.ToString() + " Players";
        startingGoldView.text = gameSettings.StartingGold.ToString() + " Gold";
        startingIncomeView.text = gameSettings.StartingIncome.ToString() + " Gold";        
        turnTimerView.text = gameSettings.TurnTimerDuration.ToString() + " Seconds";
        // RandomEvents packs two values into one. 0 means off. A value above 999 means random,
        // with the day count stored as the value minus 999. Anything else is a self-input day
        // count. For example, 1003 selects random and shows 4 Days before trigger, while 5 selects
        // self-input and shows 5.
        int RandomEventsDays = 0;
        
        if(gameSettings.RandomEvents == 0){
            // The matching child is switched on and drawn fully opaque. Every other child is
            // dimmed to half alpha, both on its label text and on the Image of its first child.
            foreach (Transform child in randomEventsSelfView.transform)
            {
                if(child.GetComponentInChildren<Text>().text.ToLower() == "off"){    
                    child.GetComponent<Toggle>().isOn = true;
                    Color temp = child.GetComponentInChildren<Text>().color;
                    temp.a = 1f;
                    child.GetComponentInChildren<Text>().color = temp;
                    child.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                }
                else{
                    Color temp = child.GetComponentInChildren<Text>().color;
                    temp.a = 0.5f;
                    child.GetComponentInChildren<Text>().color = temp;
                    child.transform.GetChild(0).GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
                }
            }
            RandomEventsDays = gameSettings.RandomEvents;
        }
        else if(gameSettings.RandomEvents > 999){
            foreach (Transform child in randomEventsSelfView.transform)
            {
                if(child.GetComponentInChildren<Text>().text.ToLower() == "random"){
                    child.GetComponent<Toggle>().isOn = true;
                    Color temp = child.GetComponentInChildren<Text>().color;
                    temp.a = 1f;
                    child.GetComponentInChildren<Text>().color = temp;
                    child.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                }
                else{
                    Color temp = child.GetComponentInChildren<Text>().color;
                    temp.a = 0.5f;
                    child.GetComponentInChildren<Text>().color = temp;
                    child.transform.GetChild(0).GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
                }
            }
            RandomEventsDays = gameSettings.RandomEvents - 999;
        }
        else{
            foreach (Transform child in randomEventsSelfView.transform)
            {
                if(child.GetComponentInChildren<Text>().text.ToLower() == "self-input"){
                    child.GetComponent<Toggle>().isOn = true;
                    Color temp = child.GetComponentInChildren<Text>().color;
                    temp.a = 1f;
                    child.GetComponentInChildren<Text>().color = temp;
                    child.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                }
                else{
                    Color temp = child.GetComponentInChildren<Text>().color;
                    temp.a = 0.5f;
                    child.GetComponentInChildren<Text>().color = temp;
                    child.transform.GetChild(0).GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
                }
            }
            RandomEventsDays = gameSettings.RandomEvents;
        }
        randomEventsView.text = RandomEventsDays.ToString() + " Days before trigger";



        // For power group i, the toggle labelled on is highlighted when BuildingPowers[i] is true,
        // and any other toggle, such as off, is highlighted when it is false; the unchosen toggle
        // is dimmed. Children without a Toggle component are skipped, so labels in the group are
        // ignored. BuildingPowers needs at least as many entries as there are view groups, or the
        // list indexer throws.
        for (int i = 0; i < buildingPowersView.Length; i++)
        {
            foreach (Transform child in buildingPowersView[i].transform)
            {
                if(child.GetComponent<Toggle>() != null){
                    if(child.GetComponentInChildren<Text>().text.ToLower() == "on"){
                        if(gameSettings.BuildingPowers[i]){
                            child.GetComponent<Toggle>().isOn = true;
                            Color temp = child.GetComponentInChildren<Text>().color;
                            temp.a = 1f;
                            child.GetComponentInChildren<Text>().color = temp;
                            child.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                        }
                        else{
                            Color temp = child.GetComponentInChildren<Text>().color;
                            temp.a = 0.5f;
                            child.GetComponentInChildren<Text>().color = temp;
                            child.transform.GetChild(0).GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
                        }
                    }
                    else{
                        if(!gameSettings.BuildingPowers[i]){
                            child.GetComponent<Toggle>().isOn = true;
                            Color temp = child.GetComponentInChildren<Text>().color;
                            temp.a = 1f;
                            child.GetComponentInChildren<Text>().color = temp;
                            child.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                        }
                        else{
                            Color temp = child.GetComponentInChildren<Text>().color;
                            temp.a = 0.5f;
                            child.GetComponentInChildren<Text>().color = temp;
                            child.transform.GetChild(0).GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
                        }
                    }
                }
            }
        }

        // Uses the same highlighting as the building powers, with group i read against
        // FactionPowers[i].
        for (int i = 0; i < factionPowersView.Length; i++)
        {
            foreach (Transform child in factionPowersView[i].transform)
            {
                if(child.GetComponent<Toggle>() != null){
                    if(child.GetComponentInChildren<Text>().text.ToLower() == "on"){
                        if(gameSettings.FactionPowers[i]){
                            child.GetComponent<Toggle>().isOn = true;
                            Color temp = child.GetComponentInChildren<Text>().color;
                            temp.a = 1f;
                            child.GetComponentInChildren<Text>().color = temp;
                            child.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                        }
                        else{
                            Color temp = child.GetComponentInChildren<Text>().color;
                            temp.a = 0.5f;
                            child.GetComponentInChildren<Text>().color = temp;
                            child.transform.GetChild(0).GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
                        }
                    }
                    else{
                        if(!gameSettings.FactionPowers[i]){
                            child.GetComponent<Toggle>().isOn = true;
                            Color temp = child.GetComponentInChildren<Text>().color;
                            temp.a = 1f;
                            child.GetComponentInChildren<Text>().color = temp;
                            child.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                        }
                        else{
                            Color temp = child.GetComponentInChildren<Text>().color;
                            temp.a = 0.5f;
                            child.GetComponentInChildren<Text>().color = temp;
                            child.transform.GetChild(0).GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
                        }
                    }
                }
            }
        }


        // Loops over the saved island list rather than the view array, so islandToggleView must
        // have at least IslandToggles.Count entries. Islands that are on are drawn opaque and
        // islands that are off are half transparent.
        for (int i = 0; i < gameSettings.IslandToggles.Count; i++)
        {
            islandToggleView[i].isOn = gameSettings.IslandToggles[i];
            if(gameSettings.IslandToggles[i]){
                Color temp = islandToggleView[i].GetComponentInChildren<Text>().color;
                temp.a = 1f;
                islandToggleView[i].GetComponentInChildren<Text>().color = temp;
                islandToggleView[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
            else{
                Color temp = islandToggleView[i].GetComponentInChildren<Text>().color;
                temp.a = 0.5f;
                islandToggleView[i].GetComponentInChildren<Text>().color = temp;
                islandToggleView[i].transform.GetChild(0).GetComponent<Image>().color = new Color(1f,1f,1f,0.5f);
            }
        }

        // Shows the trimmed name, while fullRoomName keeps the untrimmed one.
        roomNameText.text = displayGameName(roomName);
        passwordText.text = password;
    }

    /// <summary>
    /// Strips a leading 12-character segment and its underscore. For example, abcdefghijkl_Lobby
    /// becomes Lobby. A name without an underscore, or whose part before the first underscore has
    /// any other length, comes back unchanged.
    /// </summary>
    private string displayGameName(string inputStr){
        if(inputStr.Contains("_")){
            string[] split = inputStr.Split(new char[]{'_'});
            if(split[0].Length == 12){
                return inputStr.Replace(split[0] + "_","");
            }
        }
        return inputStr;
    }    

    /// <summary>
    /// Fills the editable inputs with plain numbers, without units or dimming, so they can be
    /// edited and saved again. Unlike SetGameSettings, it does not check roomName. It only switches
    /// matching toggles on and never switches the others off directly.
    /// </summary>
    public void SetGameSettingsAfterCreate(GameSettings gameSettings,int roomSize,string roomName,string password){
        m_gameSettings = gameSettings;
        fullRoomName = roomName;
        Debug.Log(m_gameSettings);
        roomSizeInput.text = roomSize.ToString();
        startingGoldInput.text = gameSettings.StartingGold.ToString();
        startingIncomeInput.text = gameSettings.StartingIncome.ToString();        
        turnTimerInput.text = gameSettings.TurnTimerDuration.ToString();
        int RandomEventsDays = 0;
        
        // Decodes RandomEvents the same way as SetGameSettings, so when random is chosen the days
        // field gets the value minus 999.
        if(gameSettings.RandomEvents == 0){
            foreach (Transform child in randomEventsSelfInput.transform)
            {
                if(child.GetComponentInChildren<Text>().text.ToLower() == "off"){    
                    child.GetComponent<Toggle>().isOn = true;
                }
            }
            RandomEventsDays = gameSettings.RandomEvents;
        }
        else if(gameSettings.RandomEvents > 999){
            foreach (Transform child in randomEventsSelfInput.transform)
            {
                if(child.GetComponentInChildren<Text>().text.ToLower() == "random"){
                    child.GetComponent<Toggle>().isOn = true;
                }
            }
            RandomEventsDays = gameSettings.RandomEvents - 999;
        }
        else{
            foreach (Transform child in randomEventsSelfInput.transform)
            {
                if(child.GetComponentInChildren<Text>().text.ToLower() == "self-input"){
                    child.GetComponent<Toggle>().isOn = true;
                }
            }
            RandomEventsDays = gameSettings.RandomEvents;
        }
        randomEventsInput.text = RandomEventsDays.ToString();


        // For power group i, the on toggle is switched on when the power is enabled, and the other
        // toggle is switched on when it is disabled.
        for (int i = 0; i < buildingPowers.Length; i++)
        {
            foreach (Transform child in buildingPowers[i].transform)
            {
                if(child.GetComponent<Toggle>() != null){
                    if(child.GetComponentInChildren<Text>().text.ToLower() == "on"){
                        if(gameSettings.BuildingPowers[i]){
                            child.GetComponent<Toggle>().isOn = true;
                        }
                    }
                    else{
                        if(!gameSettings.BuildingPowers[i]){
                            child.GetComponent<Toggle>().isOn = true;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < factionPowers.Length; i++)
        {
            foreach (Transform child in factionPowers[i].transform)
            {
                if(child.GetComponent<Toggle>() != null){
                    if(child.GetComponentInChildren<Text>().text.ToLower() == "on"){
                        if(gameSettings.FactionPowers[i]){
                            child.GetComponent<Toggle>().isOn = true;
                        }
                    }
                    else{
                        if(!gameSettings.FactionPowers[i]){
                            child.GetComponent<Toggle>().isOn = true;
                        }
                    }
                }
            }
        }


        // Island toggles are set both on and off directly from the list, unlike the group toggles
        // above.
        for (int i = 0; i < gameSettings.IslandToggles.Count; i++)
        {
            islandToggleArr[i].isOn = gameSettings.IslandToggles[i];
		}
        roomNameText.text = displayGameName(roomName);
        passwordText.text = password;
    }

    /// <summary>
    /// Runs only when CanSaveSetting passes; otherwise it activates the save-failed object held by
    /// AdminLobbyManager.current. Each input is parsed into m_gameSettings. Then the object is
    /// saved, the player list is repopulated and the read-only panel is redrawn from it.
    /// </summary>
    public void SaveGameSettings(){
        if(CanSaveSetting()){
            m_gameSettings.roomsize = int.Parse(roomSizeInput.text);
            m_gameSettings.StartingGold = int.Parse(startingGoldInput.text);
            m_gameSettings.StartingIncome = int.Parse(startingIncomeInput.text);
            m_gameSettings.TurnTimerDuration = int.Parse(turnTimerInput.text);

            // ActiveToggles yields the toggles that are on in the group, and each one rewrites
            // RandomEvents, so the last active toggle decides. Self-input stores the typed days
            // unchanged. Random stores 1 to 8 plus 999, giving 1000 to 1007. Off stores 0 and
            // leaves RandomIsland untouched.
            foreach (Toggle toggle in randomEventsSelfInput.ActiveToggles())
            {
                if(toggle.GetComponentInChildren<Text>().text.ToLower() == "self-input"){
                    m_gameSettings.RandomEvents = int.Parse(randomEventsInput.text);
                    m_gameSettings.RandomIsland = getRandomIsland();
                }
                else if(toggle.GetComponentInChildren<Text>().text.ToLower() == "random"){
                    // Range with int arguments excludes the upper bound, so this yields 1 to 8.
                    m_gameSettings.RandomEvents = UnityEngine.Random.Range(1,9);
                    m_gameSettings.RandomEvents += 999;
                    m_gameSettings.RandomIsland = getRandomIsland();
                }
                else{
                    m_gameSettings.RandomEvents = 0;
                }
            }

            // Island flags are read in islandToggleArr order, which matches the indexes
            // SetGameSettings uses.
            List<bool> islandToggles = new List<bool>();
            foreach(Toggle toggle in islandToggleArr){
                islandToggles.Add(toggle.isOn);
            }
            m_gameSettings.IslandToggles = islandToggles;

            
            // One entry is appended for each toggle that is on, true when its label is on, so the
            // list follows the group order. A group with no toggle on adds nothing, which moves
            // every later power down one index.
            List<bool> factionPowersToggle = new List<bool>();
            foreach (var child in factionPowers)
            {
                foreach (Transform item in child.transform)
                {
                    if(item.GetComponent<Toggle>() != null && item.GetComponent<Toggle>().isOn){
                        if(item.GetComponentInChildren<Text>().text.ToLower() == "on"){
                            factionPowersToggle.Add(true);
                        }
                        else{
                            factionPowersToggle.Add(false);
                        }
                    }
                }
            }
            m_gameSettings.FactionPowers = factionPowersToggle;

            // Built the same way as the faction list, from the building power groups.
            List<bool> buildingPowersToggle = new List<bool>();
            foreach (var child in buildingPowers)
            {
                foreach (Transform item in child.transform)
                {
                    if(item.GetComponent<Toggle>() != null && item.GetComponent<Toggle>().isOn){
                        if(item.GetComponentInChildren<Text>().text.ToLower() == "on"){
                            buildingPowersToggle.Add(true);
                        }
                        else{
                            buildingPowersToggle.Add(false);
                        }
                    }
                }
            }
            m_gameSettings.BuildingPowers = buildingPowersToggle;

            // The order matters here. The settings are saved before the player list is
            // repopulated. SetGameSettings then redraws the view from the same object, using the
            // untrimmed room name and the password already on screen.
            AdminLobbyManager.current.SaveGameSettings(m_gameSettings, int.Parse(roomSizeInput.text));
            AdminLobbyManager.current.PopulatePlayerList();
            SetGameSettings(m_gameSettings,int.Parse(roomSizeInput.text),fullRoomName, passwordText.text);
        }else{
            AdminLobbyManager.current.GameSettingSaveFailed.SetActive(true);
        }
    }

    /// <summary>
    /// Picks one of three island names with equal chance, since Range with int bounds returns 0, 1
    /// or 2 here.
    /// </summary>
    private string getRandomIsland(){
        List<string> islands = new List<string>();
        islands.Add("Social");
        islands.Add("Startup");
        islands.Add("Popularity");

        int rand = UnityEngine.Random.Range(0, islands.Count);
        return islands[rand];
    }

    /// <summary>
    /// Returns false as soon as one check fails. Room size, gold, income and turn timer must parse
    /// as integers, and room size may not be the text 0. The days field must parse only while
    /// self-input is the active random-events option. Numeric ranges are not checked here.
    /// </summary>
    public bool CanSaveSetting(){
        if(!int.TryParse(roomSizeInput.text, out _) || roomSizeInput.text == "0"){
            return false;
        }
        if(!int.TryParse(startingGoldInput.text, out _)){
            return false;
        }
        if(!int.TryParse(startingIncomeInput.text, out _)){
            return false;
        }
        foreach (Toggle toggle in randomEventsSelfInput.ActiveToggles())
        {
            if(toggle.isOn && toggle.GetComponentInChildren<Text>().text.ToLower() == "self-input" && !int.TryParse(randomEventsInput.text, out _)){
                return false;
            }
        }
        if(!int.TryParse(turnTimerInput.text, out _)){
            return false;
        }
        if(string.IsNullOrEmpty(roomSizeInput.text)){
            return false;
        }

        return true;
    }

    /// <summary>
    /// Replaces an empty room size with 6 and clamps a number into 2 to 8, so 1 becomes 2 and 12
    /// becomes 8. Text that is not an integer makes int.Parse throw.
    /// </summary>
    public void CheckRoomSizeInput(){
        if(roomSizeInput.text == ""){
            roomSizeInput.text = 6.ToString();
            return;
        }
        int x = int.Parse(roomSizeInput.text);
        if(x < 2){
            roomSizeInput.text = 2.ToString();
        }else if(x > 8){
            roomSizeInput.text = 8.ToString();
        }
    }

    /// <summary>
    /// Replaces an empty events field with 1 and clamps it to 1 to 8, so 0 or -3 becomes 1 and 20
    /// becomes 8.
    /// </summary>
    public void CheckEventsInput(){
        if(EventsInput.text == ""){
            EventsInput.text = 1.ToString();
            return;
        }
        int x = int.Parse(EventsInput.text);
        if(x <= 0){
            EventsInput.text = 1.ToString();
        }else if(x > 8){
            EventsInput.text = 8.ToString();
        }
    }

    /// <summary>
    /// Returns the editable toggles to defaults: off in every building power, faction power and
    /// random events group, and every island on. Text inputs are left as they are. Unity also calls
    /// a method named Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset(){
        foreach (var child in buildingPowers)
        {
            foreach (Transform item in child.transform)
            {
                if(item.GetComponent<Toggle>() != null){
                    if(item.GetComponentInChildren<Text>().text.ToLower() == "off"){
                        item.GetComponent<Toggle>().isOn = true;
                    }
                }
            }
        }

        foreach (var child in factionPowers)
        {
            foreach (Transform item in child.transform)
            {
                if(item.GetComponent<Toggle>() != null){
                    if(item.GetComponentInChildren<Text>().text.ToLower() == "off"){
                        item.GetComponent<Toggle>().isOn = true;
                    }
                }
            }
        }
        foreach (Transform item in randomEventsSelfInput.transform)
        {
            if(item.GetComponent<Toggle>() != null){
                if(item.GetComponentInChildren<Text>().text.ToLower() == "off"){
                    item.GetComponent<Toggle>().isOn = true;
                }
            }
        }
        
        foreach (var this_toggle in islandToggleArr)
        {
            this_toggle.isOn = true;
        }
    }
}
