using System;
using System.Collections.ObjectModel;

using Sydavan.ClientMgt.PInvoke;


namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Encapsulates the Heat Map collection.
	/// </summary>
	public class HeatMapCollection
        : Collection<HeatMapItem>
	{
		/// <summary>
		/// Create a heat map collection.
		/// </summary>
		public HeatMapCollection()
		{
            HeatMapChanged = null;

			// We always have a fixed number of partitions.  By default, this collection is empty,
			// but we can make it know how large it needs to be.
			for (int x = 0; x < mgt_info_Literals.MGTI_DEF_MAX_HMPART; ++x)
				this.Add(new HeatMapItem());
		}

		/// <summary>
		/// Synchronously refresh the heat map collection.
		/// </summary>
		public virtual void Refresh()
		{
			EndRefresh(BeginRefresh(null, null));
		}

		/// <summary>
		/// Asynchronously refresh the heat map collection.
		/// </summary>
		/// <param name="callback">user provided callback to be made upon completion</param>
		/// <param name="asyncState">user provided state provided in the callback</param>
		/// <returns>IAsyncResult corresponding to this call</returns>
		public IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
		{
			return ManagementServices.Instance.BeginGetHeatMap(callback, asyncState);
		}

		/// <summary>
		/// Completes an asynchronous refresh of the heat map collection
		/// </summary>
		/// <param name="asyncResult">The IAsyncResult returned from the call to the BeginRefresh()</param>
		public void EndRefresh(IAsyncResult asyncResult)
		{
            HeatMapDescription[] heatMaps = ManagementServices.Instance.EndGetHeatMap(asyncResult);

            this.Refresh(heatMaps);
        }

        /// <summary>
        /// Sets the item at the specified index in the collection.
        /// </summary>
        /// <param name="index">The index of the item in the collection that will be replaced with the item.</param>
        /// <param name="item">The new value for the item at the specified index. The value can be null for reference types.</param>
        protected override void SetItem(int index, HeatMapItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            base.SetItem(index, item);
        }

        /// <summary>
        /// The HeatMapChanged event fires when the IP address, or status of one (or more) partition in the heat map chart changes.
        /// </summary>
        public event HeatMapChangedEventHandler HeatMapChanged;

        /// <summary>
        /// Updates the collection if necessary, and fires the HeatMapChanged event if anything actually changed.
        /// </summary>
        /// <param name="heatMaps">An array of HeatMapDescription objects to update the collection from.</param>
        private void Refresh(HeatMapDescription[] heatMaps)
        {
            // Arrange for all MGTI_DEF_MAX_HMPART partitions to be available.
            if (this.Count != mgt_info_Literals.MGTI_DEF_MAX_HMPART)
            {
                this.Clear();

                for (int x = 0; x < mgt_info_Literals.MGTI_DEF_MAX_HMPART; ++x)
                    this.Add(new HeatMapItem());
            }

			bool bChanged = false;

			for (int x = 0; x < this.Count; ++x)
			{
				if (this[x].Update(heatMaps[x]) == true)
					bChanged = true;
			}

            if (bChanged)
                Utility.FireEvent(HeatMapChanged, new EventArgs());
        }
    }
}
