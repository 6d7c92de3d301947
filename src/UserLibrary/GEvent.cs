using System;
using UnityEngine;

namespace UserLibrary
{
    public class GEvent : HpLib_Event<GEvent>
    {
        [NonSerialized]
        public bool IsPlayerStopEvent = false;

        void Update()
        {
            this.MainProc();
            this.IsPlayEventAll();
            this.FlashProc();
        }

        /// <summary>
        /// The game's own opcodes: none are part of this code, so each is logged and ends the turn.
        /// </summary>
        public override bool GameEvent(int _nowEvent)
        {
            Debug.LogError("unknown event opcode " + _nowEvent);
            return true;
        }

        /// <summary>
        /// The talk shows in the system message window as an event message.
        /// </summary>
        public override void EntryMessage(string _title, string _mes)
        {
            this.SetSystemMessage(true, _title + "\n" + _mes, true);
        }
    }
}
