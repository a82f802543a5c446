/*
 * Gathers content delivered to this object's unloading zone into a visual storage and pours it
 * into a nearby zone when tilted. Trigger events track which zone is in reach, and Update checks
 * the tilt each frame. Past the threshold, all stored units or a single unit go to that zone, the
 * storage is cleared or reduced, and the particles play.
 */
namespace Construction
{
    using UnityEngine;

    public class ContainerControl : MonoBehaviour, IContentReceiveListener
    {
        const float ANGLE_FOR_GIVE = 60f;

        [SerializeField]
        public UnloadingContentZone unloadingZone;

        [SerializeField]
        public bool hideZoneByFilled;

		[SerializeField]
		public ParticleSystem[] particles;

		UnloadingContentZone nearZoneForUnloading;
        UnloadingContentZone selfZone;

        VisualContentStorage contentStorage;

        /// <summary>
        /// True pours the whole load in one tilt. False gives one unit and forgets the nearby zone,
        /// so the next unit waits until that zone's trigger is entered again.
        /// </summary>
        private bool emptyAllContent = true;

		void Awake()
		{
            // An assigned zone takes precedence over one on the same object; with neither, no
            // listener is registered.
            if (unloadingZone == null)
            {
                selfZone = GetComponent<UnloadingContentZone>();
		    }
            else
            {
                selfZone = unloadingZone;
            }

            if (selfZone != null)
            {
                selfZone.AddReceiveListener(this);
            } 

            contentStorage = GetComponent<VisualContentStorage>();
        }


        void OnDestroy()
        {
            if (selfZone != null)
            {
                selfZone.RemoveReceiveListener(this);
            }
        }

        public void SetEmptyAllContentState(bool emptyAll)
        {
            this.emptyAllContent = emptyAll;
        }

        public void OnContentReceive(ContentType contentType)
        {
            // The first unit received sets the stored type with a count of zero before AddContent
            // counts it.
            if (contentStorage.CurrentContent == null)
            {
                contentStorage.Init(contentType, 0);
            }
            contentStorage.AddContent();
        }

        void Update()
        {
			if (nearZoneForUnloading != null && contentStorage.CurrentContent != null)
			{
                Vector3 perpendicularToContainerFromUp = Vector3.Cross(transform.right, Vector3.up);
                // For an upright container, transform.up is perpendicular to the cross product,
                // which gives 0. Tipping about the local right axis one way makes the value
                // positive, and content is given once it exceeds 60 degrees.
                float angle = Vector3.Angle(perpendicularToContainerFromUp, transform.up) - 90f;
                if(angle > ANGLE_FOR_GIVE)
                {
                    GiveContent();
                }
			}
		}

		void OnTriggerEnter(Collider collider)
		{
			UnloadingContentZone zone = collider.gameObject.GetComponent<UnloadingContentZone>();
			if(zone != null)
			{
				nearZoneForUnloading = zone;
			}
		}

		void OnTriggerExit(Collider collider)
		{
			UnloadingContentZone zone = collider.gameObject.GetComponent<UnloadingContentZone>();
			// Only leaving the remembered zone clears it, so exiting some other zone keeps the
			// current target.
			if (zone != null && nearZoneForUnloading == zone)
			{
				nearZoneForUnloading = null;
			}
		}

		void GiveContent()
		{
			if (nearZoneForUnloading != null)
			{
                if (emptyAllContent)
                {
                    // Makes one ReceiveContent call per stored unit, so a count of 3 gives three
                    // calls of the same type.
                    for (int i = 0; i < contentStorage.CurrentContent.Count; i++)
                    {
                        nearZoneForUnloading.ReceiveContent(contentStorage.CurrentContent.Type);
                    }
                } else
                {
                    nearZoneForUnloading.ReceiveContent(contentStorage.CurrentContent.Type);
                }

			}

			if (contentStorage != null)
			{
                if (emptyAllContent)
                { 
                    contentStorage.Clear();
                } else
                {
                    contentStorage.RemoveContent();
                    nearZoneForUnloading = null;
                }
            }

            foreach(ParticleSystem particle in particles)
            {
                if(particle != null)
                {
                    particle.Play();
                }
            }
		}
	}
}
