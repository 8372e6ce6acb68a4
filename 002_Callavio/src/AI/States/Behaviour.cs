using System.Collections.Generic;
using Callavio.AI.Entities;

namespace Callavio.AI.States
{
    /// <summary>
    /// How a character is disposed towards each character it knows.
    /// </summary>
    public class Behaviour
    {
        private Dictionary<Character, float> dispositions = new Dictionary<Character, float>();

        public void SetCharacterDisposition(Character character, float disposition)
        {
            dispositions[character] = disposition;
        }
    }
}
