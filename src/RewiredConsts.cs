namespace RewiredConsts
{
    /// <summary>
    /// Action ids of the Rewired input manager: each equals the action's index in its list.
    /// </summary>
    public static class Action
    {
        public const int UIHorizontal = 0;
        public const int UIVertical = 1;
        public const int UISubmit = 2;
    }
}
