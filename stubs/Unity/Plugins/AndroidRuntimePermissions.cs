// Stand-in for the AndroidRuntimePermissions plug-in: there is no device to ask, so every
// permission is granted, both when checked and when requested.
public static class AndroidRuntimePermissions
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public static Permission CheckPermission(string permission) { return Permission.Granted; }

    public static Permission RequestPermission(string permission) { return Permission.Granted; }
}
