/*
 * Reply that carries a single deck-edit object under the key decks.
 */
using System;
using System.Runtime.Serialization;
using Utf8Json;

[Serializable]
public class DeckEditResponse : ResponseBase
{
    [DataMember(Name = "decks")]
    public DeckEditModel Decks;
}
