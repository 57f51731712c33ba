/*
 * Tracks which input device is in use and answers button and axis queries by name. Each frame
 * Update switches ConstantData.CurrentPlatform to PC when a key goes down while no joystick key is
 * held, and to XBox when any joystick axis moves or a joystick key is held. The joystick check
 * runs second, so it wins in a frame where both fire. Button queries look names up in a table of
 * key codes, and GetAxisDown turns axis movement into one-shot presses.
 */
using System;
using System.Linq;
using UnityEngine;
using Utilities;

namespace InputSystem
{
    public class InputMapper : SingletonMonoBehaviour<InputMapper>
    {
        /// <summary>
        /// Shared by all axes: while it is set, GetAxisDown returns 0 for every axis name, not just
        /// the one that set it.
        /// </summary>
        private bool _isAxisDown = false;
        private string _lastAxisInput = string.Empty;

        private void HandleCheckKeyboardInput()
        {
            if (ConstantData.CurrentPlatform == Platform.PC)
            {
                return;
            }
            else if (Input.anyKeyDown)
            {
                // A key press made while a joystick key is held does not switch the platform to
                // PC.
                if (Globals.JoysticksInputs.Any(Input.GetKey))
                {
                    return;
                }
                
                SetCurrentPlatform(Platform.PC);
            }
        }
        
        private void HandleCheckJoysticksInput()
        {
            if (GetAxisRaw("HorizontalDpad") != 0 || 
                GetAxisRaw("HorizontalJoystick") != 0 ||
                GetAxisRaw("VerticalDpad") != 0 ||
                GetAxisRaw("VerticalJoystick") != 0 ||
                Globals.JoysticksInputs.Any(Input.GetKey))
            {
                SetCurrentPlatform(Platform.XBox);
            }
        }

        private void Update()
        {
            HandleCheckKeyboardInput();
            HandleCheckJoysticksInput();
        }

        private void SetCurrentPlatform(Platform platform)
        {
            ConstantData.CurrentPlatform = platform;
        }
        
        public bool GetButton(string buttonName)
        {
            // A name missing from the table returns false rather than throwing. A name can map to
            // several key codes, and any one of them held counts.
            if (Globals.PcButtonToKeyCodePair.ContainsKey(buttonName))
            {
                foreach (var keyCode in Globals.PcButtonToKeyCodePair[buttonName])
                {
                    if (Input.GetKey(keyCode))
                    {
                        return true;
                    }
                }
                
                return false;
            }

            return false;
        }

        public bool GetButtonDown(string buttonName)
        {
            if (Globals.PcButtonToKeyCodePair.ContainsKey(buttonName))
            {
                foreach (var keyCode in Globals.PcButtonToKeyCodePair[buttonName])
                {
                    if (Input.GetKeyDown(keyCode))
                    {
                        return true;
                    }
                }
                
                return false;
            }

            return false;
        }

        public bool GetButtonUp(string buttonName)
        {
            if (Globals.PcButtonToKeyCodePair.ContainsKey(buttonName))
            {
                foreach (var keyCode in Globals.PcButtonToKeyCodePair[buttonName])
                {
                    if (Input.GetKeyUp(keyCode))
                    {
                        return true;
                    }
                }

                return false;
            }
            
            return false;
        }

        public float GetAxisRaw(string axisKey)
        {
            if (Globals.InputAxis.Contains(axisKey))
            {
                return Input.GetAxisRaw(axisKey);
            }

            return 0;
        }

        public float GetAxisDown(string axisKey)
        {
            if (Globals.InputAxis.Contains(axisKey))
            {
                float axisInput =  GetAxisRaw(axisKey);

                // Example: the first call during a right d-pad press returns 1 and sets the latch.
                // Later calls return 0 until a call for the same axis reads 0 or ForceAxisUp runs.
                if (Math.Abs(axisInput) > 0)
                {
                    if (_isAxisDown)
                    {
                        return 0;
                    }
                    else
                    {
                        _isAxisDown = true;
                        _lastAxisInput = axisKey;

                        return axisInput;
                    }
                    
                }

                // Only the axis that set the latch can release it, so an idle read of another axis
                // leaves the latch in place.
                if (_lastAxisInput == axisKey)
                {
                    ForceAxisUp();
                }
            }

            return 0;
        }

        public void ForceAxisUp()
        {
            _lastAxisInput = String.Empty;
            _isAxisDown = false;
        }
    }
}
