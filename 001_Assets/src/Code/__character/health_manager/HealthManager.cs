/*
 * Holds the shared health value and hit flag in cur. Init replaces cur with a new instance.
 */
namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager
{
    public class HealthManager 
    {
		public static HealthManager cur = null;
		public int health;
        public bool hit;

		private HealthManager(int hp) {
			health = hp;
            hit = false;
        }

        public static void Init(int hp) {
            cur = new HealthManager(hp);
        }
	}    
}
