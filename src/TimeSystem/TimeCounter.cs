/*
 * Counts game time in whole seconds while counting is enabled. Each tick raises the shared second
 * counter, pushes it to the UI and asks the factory to check spawns. It also raises the
 * spawn-check counter when that is enabled. All counters live in ConstantData.
 */
using FactorySystem;
using MenuSystem;
using Utilities;

namespace TimeSystem
{
    public class TimeCounter : UnityEngine.MonoBehaviour
    {
        private readonly float _cooldown = 1f;
        private bool _isCheckSpawn, _isCountTime;
        private float _currentCooldown;

        public void SetCountTimeEnable(bool isEnable)
        {
            _isCountTime = isEnable;
        }

        public void SetCheckSpawnEnable(bool isEnable)
        {
            _isCheckSpawn = isEnable;
        }

        public void ResetTime()
        {
            SetCheckSpawnEnable(false);
            SetCountTimeEnable(false);
            _currentCooldown = 0;
            // Set to -1 because the first Update after enabling ticks at once, so the display
            // starts at 0.
            ConstantData.secondTimer = -1;
            ConstantData.checkSpawnTimer = 0;
            UIController.instance.UpdateTime(0);
        }
        
        public void SetTimer(int value)
        {
            ConstantData.checkSpawnTimer = value;
            // Uses the same offset: SetTimer(30) gives secondTimer 29, so the first tick shows 30.
            // With spawn checking on, that tick lets the factory see 30 and then raises
            // checkSpawnTimer to 31.
            ConstantData.secondTimer = value - 1;
        }

        private void Update()
        {
            if (!_isCountTime) return;
            // The cooldown resets to exactly one second and the overshoot is not carried. The tick
            // frame also subtracts no time, so each tick lasts one second plus about a frame.
            if (_currentCooldown <= 0)
            {
                _currentCooldown = _cooldown;
                OnSecondPast();
                if (_isCheckSpawn)
                    ConstantData.checkSpawnTimer += 1;
            }
            else
            {
                _currentCooldown -= UnityEngine.Time.deltaTime;
            }
        }

        private void OnSecondPast()
        {
            ConstantData.secondTimer += 1;
            UIController.instance.UpdateTime(ConstantData.secondTimer);
            FactoryController.instance.HandleCheckSpawnTimer();
        }
    }
}
