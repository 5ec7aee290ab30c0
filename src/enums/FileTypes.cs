namespace DRABELIO.enums
{
    /// <summary>
    /// What TemplateFiles.FileType says of a file's content: a new file row holds -1 until the
    /// column selector has stored the mapped data in it.
    /// </summary>
    public enum FileTypes
    {
        MappedName = 1
    }
}
