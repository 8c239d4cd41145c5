/*
 * Serializable skin choice stored as three integers: head, head color and body color.
 */
using System;

namespace Game.Infrastructure.Core.Lobby.SkinCustomization
{
    [Serializable]
    public struct SkinData
    {
        public int Head;
        public int HeadColor;
        public int BodyColorMain;
    }
}
