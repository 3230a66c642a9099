// Stand-in for the Kinematic Character Controller package's example player and controller, written from the game's
// calls. Not the package: no character motor. The controller dashes (IsDash for a moment, desaturating the screen
// through VolumeManager), runs two skill cooldowns and teleports; the player hands it LeftShift, Q and E, except
// while a dialogue is on.
using UnityEngine;

namespace KinematicCharacterController.Examples
{
    public class ExampleCharacterController : MonoBehaviour
    {
        public float DashDuration = 0.3f;
        public float DashCooldown = 2f;
        public float Skill1Cooldown = 5f;
        public float Skill2Cooldown = 8f;

        public bool IsDash;
        public float DashCD;
        public float Skill1CD;
        public float Skill2CD;
        float _dashTime;

        public void TeleportToPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void Dash()
        {
            if (DashCD > 0) return;
            IsDash = true;
            _dashTime = DashDuration;
            DashCD = DashCooldown;
            VolumeManager.Instance.StartDashVolume();
        }

        public void Skill1()
        {
            if (Skill1CD <= 0) Skill1CD = Skill1Cooldown;
        }

        public void Skill2()
        {
            if (Skill2CD <= 0) Skill2CD = Skill2Cooldown;
        }

        void Update()
        {
            DashCD = Mathf.Clamp(DashCD - Time.deltaTime, 0, DashCooldown);
            Skill1CD = Mathf.Clamp(Skill1CD - Time.deltaTime, 0, Skill1Cooldown);
            Skill2CD = Mathf.Clamp(Skill2CD - Time.deltaTime, 0, Skill2Cooldown);
            if (IsDash && (_dashTime -= Time.deltaTime) <= 0)
            {
                IsDash = false;
                VolumeManager.Instance.EndDashVolume();
            }
        }
    }

    public class ExamplePlayer : MonoBehaviour
    {
        public static ExamplePlayer Instance { get; private set; }
        ExampleCharacterController _character;
        bool _inDialogue;

        void Awake()
        {
            // A duplicate made by a reloaded scene leaves the kept player in place.
            if (Instance == null) Instance = this;
            _character = GetComponent<ExampleCharacterController>();
        }

        public void SetDialogueState(bool inDialogue)
        {
            _inDialogue = inDialogue;
        }

        void Update()
        {
            if (_inDialogue) return;
            if (Input.GetKeyDown(KeyCode.LeftShift)) _character.Dash();
            if (Input.GetKeyDown(KeyCode.Q)) _character.Skill1();
            if (Input.GetKeyDown(KeyCode.E)) _character.Skill2();
        }
    }
}
