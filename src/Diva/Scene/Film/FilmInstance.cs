using UnityEngine;

namespace Diva.Scene.Film{
    // DIVA version of the independent volume prefab
    public class FilmInstance : MonoBehaviour{
        // Film enabled/disabled button
        public bool _player_button_enabled;

        [Header("Player")]
        // Player enabled state and go manager
        public bool _player_enabled;
        public GameObject _player_go;
        // Player component
        public Player.PlayerInstance _player_instance;

        [Header("Spline")]
        // Spline enabled state and go manager
        public bool _spline_enabled;
        public GameObject _spline_go;
        // Spline component
        public Spline.SplineInstance _spline_instance;

        /// <summary>
        /// The player and spline objects are destroyed together with this instance.
        /// </summary>
        private void OnDestroy() {
            Destroy(_player_go);
            Destroy(_spline_go);
        }
    }
}
