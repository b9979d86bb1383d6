/// <summary>
/// Serializable pair of a Texture and a float buffer time.
/// </summary>
[System.Serializable]
public struct TextureChangeAnimStruct
{
    public UnityEngine.Texture _texture;
    public float _bufferTime;
}
