namespace FidoUniversal.domain
{
    /// <summary>
    /// Item types of the security tree; an installation is checked at point level (the
    /// TreePermission item type 40), and -1 stands for no parent.
    /// </summary>
    public enum SecurityTreeItemType
    {
        Undefined = -1,
        Installation = 40
    }
}
