namespace uTorrentNetClient.ModelDesign.Contracts
{
    public interface INotifyWindowView
    {
        #region Methods

        /// <summary>
        /// Status öffnen
        /// </summary>
        void ShowView();


        /// <summary>
        /// Status schließen
        /// </summary>
        void CloseView();
        /// <summary>
        /// Kept separate from CloseView; closing and destroying are two distinct steps.
        /// </summary>
        void Destroy();

		#endregion

		#region Properties

        object DataContext { set; }

		#endregion
	}
}
