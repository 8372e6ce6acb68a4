// Stand-in for the XNA Framework's keyboard and mouse input, which no package registry serves for
// this platform (net48 on Mono). The state comes from one feed, InputFeed: the game window calls
// it from its key and mouse events, and tests call it to press keys and move the mouse.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    // The values are the Windows virtual-key codes.
    public enum Keys
    {
        None = 0,
        Back = 8,
        // Nothing reads Tab, but without the name key 9 would print as "9" and the console
        // would type it.
        Tab = 9,
        Enter = 13,
        Escape = 27,
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 160,
        RightShift = 161,
        LeftControl = 162,
        LeftAlt = 164,
        OemTilde = 192,
    }

    public struct KeyboardState
    {
        // One bit for each key code from 0 to 255.
        private ulong bits0, bits1, bits2, bits3;

        public bool IsKeyDown(Keys key)
        {
            int code = (int)key;
            if (code <= 0 || code > 255)
            {
                return false;
            }
            return (Word(code >> 6) & (1UL << (code & 63))) != 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }

        public Keys[] GetPressedKeys()
        {
            List<Keys> keys = new List<Keys>();
            for (int code = 1; code < 256; code++)
            {
                if (IsKeyDown((Keys)code))
                {
                    keys.Add((Keys)code);
                }
            }
            return keys.ToArray();
        }

        internal void Set(Keys key, bool down)
        {
            int code = (int)key;
            if (code <= 0 || code > 255)
            {
                return;
            }
            ulong mask = 1UL << (code & 63);
            switch (code >> 6)
            {
                case 0: bits0 = down ? bits0 | mask : bits0 & ~mask; break;
                case 1: bits1 = down ? bits1 | mask : bits1 & ~mask; break;
                case 2: bits2 = down ? bits2 | mask : bits2 & ~mask; break;
                default: bits3 = down ? bits3 | mask : bits3 & ~mask; break;
            }
        }

        private ulong Word(int index)
        {
            switch (index)
            {
                case 0: return bits0;
                case 1: return bits1;
                case 2: return bits2;
                default: return bits3;
            }
        }
    }

    public struct MouseState
    {
        internal MouseState(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            return InputFeed.CurrentKeyboard;
        }
    }

    public static class Mouse
    {
        public static MouseState GetState()
        {
            return InputFeed.CurrentMouse;
        }

        public static void SetPosition(int x, int y)
        {
            InputFeed.MoveMouse(x, y);
            Control window = InputFeed.Window;
            if (window != null && window.IsHandleCreated && !window.IsDisposed)
            {
                Cursor.Position = window.PointToScreen(new System.Drawing.Point(x, y));
            }
        }
    }

    // The one source of keyboard and mouse state. The game window feeds it; tests may too.
    public static class InputFeed
    {
        private static readonly object sync = new object();
        private static KeyboardState keyboard;
        private static MouseState mouse;

        // The running game's window, if any: Mouse.SetPosition moves the real cursor over it.
        internal static Control Window { get; set; }

        internal static KeyboardState CurrentKeyboard
        {
            get { lock (sync) { return keyboard; } }
        }

        internal static MouseState CurrentMouse
        {
            get { lock (sync) { return mouse; } }
        }

        public static void Press(Keys key)
        {
            lock (sync)
            {
                keyboard.Set(key, true);
            }
        }

        public static void Release(Keys key)
        {
            lock (sync)
            {
                keyboard.Set(key, false);
            }
        }

        public static void ReleaseAll()
        {
            lock (sync)
            {
                keyboard = new KeyboardState();
            }
        }

        public static void MoveMouse(int x, int y)
        {
            lock (sync)
            {
                mouse = new MouseState(x, y);
            }
        }
    }
}
