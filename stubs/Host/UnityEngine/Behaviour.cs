// Stand-in for the Unity engine: a component that can be switched off. Switching a MonoBehaviour on
// an active object calls its OnEnable or OnDisable.

using StandIn;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (value == m_Enabled)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour behaviour && behaviour.awoken && !destroyed && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.Enable(behaviour);
                    }
                    else
                    {
                        Engine.Disable(behaviour);
                    }
                }
            }
        }
    }
}
