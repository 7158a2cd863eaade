/*
 * Unity MonoBehaviour that holds a UIComponent in its public component field, which the
 * constructor sets.
 */
namespace bririlin.unity.component
{

    using UnityEngine;

    public class MonoComponent : MonoBehaviour
    {

        public bririlin.unity.component.UIComponent component;

        public MonoComponent(bririlin.unity.component.UIComponent component)
        {
            this.component = component;
        }
    }
}
