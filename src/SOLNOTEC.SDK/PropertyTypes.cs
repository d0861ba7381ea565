namespace SOLNOTEC.SDK
{
    /// <summary>
    /// The kind of a .NET type as an entity value (see <see cref="SOLNOTECGetType"/>).
    /// </summary>
    public enum PropertyTypes
    {
        Boolean,
        Integer,
        Double,
        String,
        Enum,
        Object,
        Collection,
        Dictionary
    }
}
