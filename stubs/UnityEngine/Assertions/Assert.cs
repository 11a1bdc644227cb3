// Stand-in for UnityEngine.Assertions (the game only imports the namespace; the class gives it a member).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
