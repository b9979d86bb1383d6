/// <summary>
/// Serializable record pairing an attribute name and ID with an integer value.
/// </summary>
[System.Serializable]
public struct AttributeStruct
{
    public string _attributeName;
    public int _attributeID;
    public int _attributeValue;
}
