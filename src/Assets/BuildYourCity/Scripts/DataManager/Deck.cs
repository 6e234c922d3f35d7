/*
 * Root object the blueprint JSON deserializes into, holding the card entries under the Card key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Deck
{
    //Cards
    public List<CardJson> Card;
}
