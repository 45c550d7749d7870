/*
 * Keeps the list of live cars so they can all be paused or resumed together. Cars add and remove
 * themselves when they are enabled or disabled.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App.Game.Cars {
    public class CarsController {
        #region Singleton
        public static CarsController Instance {
            get {
                // Returning null in edit mode keeps the cars' OnEnable and OnDisable from creating
                // an instance outside play.
                if (!Application.isPlaying) {
                    return null;
                }

                m_Instance = m_Instance ?? new CarsController();
                return m_Instance;
            }
        }
        [System.NonSerialized]
        private static CarsController m_Instance;
        #endregion

        public List<Car> Cars {
            get {
                m_Cars = m_Cars ?? new List<Car>();
                return m_Cars;
            }
        }
        [System.NonSerialized]
        protected List<Car> m_Cars;

        public void Register(Car car) {
            // A duplicate Register leaves the list unchanged, so each car appears at most once.
            if (!Cars.Contains(car)) {
                Cars.Add(car);
            }
        }

        public void Unregister(Car car) {
            if (Cars.Contains(car)) {
                Cars.Remove(car);
            }
        }

		public void PauseAllCars() {
			// Pause switches each car to the Pausing state. Unpause sends each one back through
			// Awake and Accelerating.
			foreach (Car car in Cars) {
				car.Pause();
			}
		}

		public void UnpauseAllCars() {
			foreach (Car car in Cars) {
				car.Unpause();
			}
		}
	}
}
