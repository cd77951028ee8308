using UnityEngine;

namespace Assets.MiniScripts.Util
{
    /// <summary>Health of an object: it is destroyed when its health runs out.</summary>
    class ObjectHealthManager : MonoBehaviour
    {
        [SerializeField] int health = 1;

        public void AddHealth(int amount)
        {
            health += amount;
            if (health <= 0) Destroy(gameObject);
        }
    }
}
