/*
 * Relays controller button input to observers through one lazily created publisher. Each method
 * packs the device and key into a new InputListeningData and sends it under its own event type,
 * ButtomWasPressed, ButtomReleased or ButtomIsPressed, so observers tell press, release and hold
 * apart by type alone.
 */
using OPS.Obfuscator.Attribute;
using InControl;

namespace Solvenex
{
    public class InputListeningSub : Subject
    {
        private static InputListeningSub m_instance = null;

        private InputListeningSub()
        {

        }

        public static InputListeningSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new InputListeningSub();
            }
            return m_instance;
        }

        //手柄按下
        public void ButtomPressed(InputDevice controller, InputController.KeyType keyType)
        {
            ObEvent evt = new ObEvent();

            // A new data object per call, so an observer that stores it is not changed by later
            // input.
            InputListeningData data = new InputListeningData();
            data.controller = controller;
            data.input_key = keyType;

            evt.obj = data;
            evt.type = ObEventType.ButtomWasPressed;
            this.notify(evt);
        }

        //手柄松开
        public void ButtomReleased(InputDevice controller, InputController.KeyType keyType)
        {
            ObEvent evt = new ObEvent();

            InputListeningData data = new InputListeningData();
            data.controller = controller;
            data.input_key = keyType;

            evt.obj = data;
            evt.type = ObEventType.ButtomReleased;
            this.notify(evt);
        }

        //手柄长按
        public void ButtomIsPressed(InputDevice controller, InputController.KeyType keyType)
        {
            ObEvent evt = new ObEvent();

            InputListeningData data = new InputListeningData();
            data.controller = controller;
            data.input_key = keyType;

            evt.obj = data;
            evt.type = ObEventType.ButtomIsPressed;
            this.notify(evt);
        }
    }

    /// <summary>
    /// Pairs the key with the device it came from, so observers can tell apart several controllers
    /// pressing the same key.
    /// </summary>
    public class InputListeningData
    {
        public InputController.KeyType input_key;
        public InputDevice controller;
    }
}
