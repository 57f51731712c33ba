/*
 * Turns each frame's input from InputMapper into navigation calls on the TownHallController given
 * to Setup, so Setup must run before HandleInput. HandleInput first sends single presses: building
 * arrows, vertical moves, tab toggle, confirm, refund and back. It then repeats vertical moves
 * while up or down is held. The two delay fields carry that repeat timing across frames, so it
 * relies on being called once per frame.
 */
using InputSystem;
using MenuSystem.BuildingHub;
using UnityEngine;

namespace MenuSystem.BuildingHub
{
	public class TownHallInputHandler : MonoBehaviour
    {    	
      	private TownHallController _controller;
      	/// <summary>
      	/// Time held before repeating starts; set back to zero only when neither up nor down is
      	/// held.
      	/// </summary>
      	private float _firstAxisInputDelay;
      	/// <summary>
      	/// Time since the last repeated step; never reset on release, so leftover time carries into
      	/// the next hold.
      	/// </summary>
      	private float _currentAxisInputDelay;
      	
      	public void Setup(TownHallController controller)
      	{
            this._controller = controller;
      	}
      	
      	public void HandleInput()
      	{
            ProcessNormalInput();
            ProcessHoldDownInput();
      	}
      	
      	private void ProcessNormalInput()
      	{
			//Left and right arrow navigation
			if (InputMapper.Instance.GetButtonDown("ChangeBuildingLeft"))
			{
                _controller.OnClickLeftRightArrow(-1);
			}
			
			if (InputMapper.Instance.GetButtonDown("ChangeBuildingRight"))
			{
                _controller.OnClickLeftRightArrow(1);
			}
			
      		var rawVerticalDPad = InputMapper.Instance.GetAxisDown("VerticalDpad");
      		var rawHorizontalDPad = InputMapper.Instance.GetAxisDown("HorizontalDpad");
      		// A press moves at once here; the hold path below adds repeats only after its delay.
      		var up = InputMapper.Instance.GetButtonDown("Up") || rawVerticalDPad > 0;
    		var down = InputMapper.Instance.GetButtonDown("Down") || rawVerticalDPad < 0;
    		var hasMoveHorizontalDPad = rawHorizontalDPad != 0;
    		
    		if(up)
    		{
                _controller.OnVertical(-1);
    		}
    		
    		if(down)
    		{
                _controller.OnVertical(+1);
    		}
    		
    		// Any horizontal press toggles the tab, whatever its direction.
    		if(InputMapper.Instance.GetButtonDown("Left") || InputMapper.Instance.GetButtonDown("Right") || hasMoveHorizontalDPad)
    		{
                _controller.OnToggleTabButton();
    		}
			
			//Select Building	
			if (InputMapper.Instance.GetButtonDown("Interact"))
			{
                _controller.OnConfirmSelectedButton();
			}
			
            //Refund
			if (InputMapper.Instance.GetButtonDown("Refund"))
			{
                _controller.OnClickRefundAllPermanentUpgrade();
			}
			
			//Exit
			if (InputMapper.Instance.GetButtonDown("Back"))
			{
                _controller.OnBackToTownClick();
			}
      	}
      	
      	private void ProcessHoldDownInput()
      	{
			var rawVerticalDPad = InputMapper.Instance.GetAxisRaw("VerticalDpad");
			var up = InputMapper.Instance.GetButton("Up") || rawVerticalDPad > 0;
			var down = InputMapper.Instance.GetButton("Down") || rawVerticalDPad < 0;
			if(up || down)
			{
				// For example, holding down gives one step on the press, nothing for 0.5 s, then a
				// step after each further 0.15 s.
				if (_firstAxisInputDelay < 0.5f) //Halfsec delay
				{
					_firstAxisInputDelay += Time.deltaTime;
					return;
				}
				if (_currentAxisInputDelay < 0.15f) //Interval delay
				{
					_currentAxisInputDelay += Time.deltaTime;
					return;
				}

				_currentAxisInputDelay = 0;

				// If both are held, up wins.
				if (up)
				{
                    _controller.OnVertical(-1);
				}
				else
				{
                    _controller.OnVertical(+1);
				}
			}
			else
			{
				_firstAxisInputDelay = 0;
			}
		}
    }
}
