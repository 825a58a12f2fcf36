/// <summary>
/// Serializable struct wrapping a DialogueChunk array as one inspector field.
/// </summary>
[System.Serializable]
public struct DialogueChunkList {
    public DialogueChunk[] Chunks;
}
