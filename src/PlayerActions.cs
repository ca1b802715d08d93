/*
 * Defines an InControl action set of 62 actions: 31 pad actions in KeyType order, then 31
 * KeyBoard_ copies in the same order. InputController gives each slot one such set and chooses
 * which half it reads through action_start_index. LoadButtomSetting binds both halves from the
 * DDSystem key tables.
 */
using UnityEngine;
using InControl;
using DG.Tweening;


namespace Solvenex
{
    //InControl begin  
    public class PlayerActions : PlayerActionSet
    {
        /// <summary>
        /// Holds the JoystickIndex of the device the slot was bound to, or "Keyboard" for a
        /// keyboard slot. Update and OnDeviceAttach match devices against it.
        /// </summary>
        public string joystick_index;
        /// <summary>
        /// Offset added to every action index that InputController reads: 0 for a pad slot, and
        /// action_count (31) for a keyboard slot reading the KeyBoard_ half.
        /// </summary>
        public int action_start_index;
        /// <summary>
        /// Size of each half and the loop bound for dispatch; KeyType.NULL has the same value.
        /// </summary>
        public int action_count = 31;
        /// <summary>
        /// Creation order fixes each action's index. Pad actions must follow KeyType order, and
        /// each KeyBoard_ action must sit 31 places after its pad action. Inserting or reordering
        /// an action shifts every later index used by InputController and the key tables.
        /// </summary>
        public PlayerActions()
        {
            // Create our Up, Down, Left and Right PlayerActions.
            // The string names (e.g. "Up") allow these actions to be saved and loaded.
            CreatePlayerAction("Up");
            CreatePlayerAction("Down");
            CreatePlayerAction("Left");
            CreatePlayerAction("Right");
            CreatePlayerAction("Attack");
            CreatePlayerAction("SP_ATK");
            CreatePlayerAction("Jump");
            CreatePlayerAction("Skill");
            CreatePlayerAction("UseItem");
            CreatePlayerAction("DiscardItem");
            CreatePlayerAction("NextItem");
            CreatePlayerAction("PreItem");
            CreatePlayerAction("PickUp");
            CreatePlayerAction("TAB");
            CreatePlayerAction("Dialog_show");
            CreatePlayerAction("Voice_Chat");
            CreatePlayerAction("EXIT");
            CreatePlayerAction("DialogUp");
            CreatePlayerAction("DialogDown");
            CreatePlayerAction("DialogLeft");
            CreatePlayerAction("DialogRight");
            CreatePlayerAction("Dialog_1");
            CreatePlayerAction("Dialog_2");
            CreatePlayerAction("Dialog_3");
            CreatePlayerAction("Dialog_4");
            CreatePlayerAction("Dialog_5");
            CreatePlayerAction("Dialog_6");
            CreatePlayerAction("Dialog_7");
            CreatePlayerAction("Dialog_8");
            CreatePlayerAction("Dialog_9");
            CreatePlayerAction("Dialog_0");

            // The keyboard half, which starts at index 31.
            CreatePlayerAction("KeyBoard_Up");
            CreatePlayerAction("KeyBoard_Down");
            CreatePlayerAction("KeyBoard_Left");
            CreatePlayerAction("KeyBoard_Right");
            CreatePlayerAction("KeyBoard_Attack");
            CreatePlayerAction("KeyBoard_SP_ATK");
            CreatePlayerAction("KeyBoard_Jump");
            CreatePlayerAction("KeyBoard_Skill");
            CreatePlayerAction("KeyBoard_UseItem");
            CreatePlayerAction("KeyBoard_DiscardItem");
            CreatePlayerAction("KeyBoard_NextItem");
            CreatePlayerAction("KeyBoard_PreItem");
            CreatePlayerAction("KeyBoard_PickUp");
            CreatePlayerAction("KeyBoard_TAB");
            CreatePlayerAction("KeyBoard_Dialog_show");
            CreatePlayerAction("KeyBoard_Voice_Chat");
            CreatePlayerAction("KeyBoard_EXIT");
            CreatePlayerAction("KeyBoard_DialogUp");
            CreatePlayerAction("KeyBoard_DialogDown");
            CreatePlayerAction("KeyBoard_DialogLeft");
            CreatePlayerAction("KeyBoard_DialogRight");
            CreatePlayerAction("KeyBoard_Dialog_1");
            CreatePlayerAction("KeyBoard_Dialog_2");
            CreatePlayerAction("KeyBoard_Dialog_3");
            CreatePlayerAction("KeyBoard_Dialog_4");
            CreatePlayerAction("KeyBoard_Dialog_5");
            CreatePlayerAction("KeyBoard_Dialog_6");
            CreatePlayerAction("KeyBoard_Dialog_7");
            CreatePlayerAction("KeyBoard_Dialog_8");
            CreatePlayerAction("KeyBoard_Dialog_9");
            CreatePlayerAction("KeyBoard_Dialog_0");
        }
    }
    //InControl end
}
