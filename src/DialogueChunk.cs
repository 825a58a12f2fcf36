/// <summary>
/// One piece of dialogue, serialized inside a <see cref="DialogueChunkList"/>.
/// </summary>
[System.Serializable]
public class DialogueChunk
{
}
