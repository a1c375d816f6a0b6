// Stand-in for the game's API (TaleWorlds.InputSystem): the keys that the game reports pressed
// during one mission tick (see Mission.Tick).
using System.Collections.Generic;

namespace TaleWorlds.InputSystem
{
    public enum InputKey
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        internal static readonly HashSet<InputKey> Pressed = new HashSet<InputKey>();

        public static bool IsKeyPressed(InputKey key)
        {
            return Pressed.Contains(key);
        }
    }
}
