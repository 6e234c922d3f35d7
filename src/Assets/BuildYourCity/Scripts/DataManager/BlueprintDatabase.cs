/*
 * Parses the blueprint JSON text asset into a Deck once at Start and publishes itself as a static
 * instance. Callers then read a card's build price or its victory points for one allegiance by
 * position in the deck's Card list.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;



public class BlueprintDatabase : MonoBehaviour
{
    public static BlueprintDatabase instance;

    //Read json file  
    public TextAsset m_cardBluePrintJson;

    public Deck m_deckJson;

    /// <summary>
    /// The deck is parsed before instance is set, so code that waits for instance to become
    /// non-null, as CardPool does, finds m_deckJson already filled.
    /// </summary>
    private void Start()
    {
        readyBlueprint();
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void readyBlueprint()
    {
        //Deserialize JsonObject to Deck class
        m_deckJson = JsonConvert.DeserializeObject<Deck>(m_cardBluePrintJson.text);
    }

    /// <summary>
    /// index is a position in the Card list, not a card Id.
    /// </summary>
    public int getOriPrice(int index)
    {
        return m_deckJson.Card[index].PriceToBuild;
    }
    public int getOriAllegiance(int index, int allegiance)
    {
        return m_deckJson.Card[index].AllegiancesVictoryPoint[allegiance];
    }
}
