/*
 * Declares one parameterless callback for objects notified when game state changes.
 */
namespace AssemblyCSharp {
    public interface GameStateListener {
        #region Public Methods

        void OnGameStateChange();

        #endregion
    }
}
