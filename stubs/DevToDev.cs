// Stand-in for the devtodev SDK's push-notification types (DevToDev), not the real SDK: types only;
// the SDK that would call CustomDevToDev is not rebuilt.
namespace DevToDev;

public class PushMessage { }
public class ActionButton { }
