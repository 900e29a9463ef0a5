/*
 * Implements Cancelable by adding a cancel handler to, or removing one from, a delegate field
 * passed by reference, so the caller's own field changes. Exceptions from either operation are
 * swallowed. Only removal is also offered as a public method.
 */
namespace _DiscDll
{
    public class CancelableScanner : Cancelable
    {
        #region Cancelable Methods
        void Cancelable.AddCancelHandler(
            ref CancelScanHandler theCancelEvent,
            CancelScanHandler aHandlerRoutine)
        {
            // there's no other way in delegate land to concatenate NULL delegate instances
            try
            {
                // Combining with a null field yields just the new handler.
                theCancelEvent += new CancelScanHandler(aHandlerRoutine);
            }
            catch { }
        }

        void Cancelable.RemoveCancelHandler(
            ref CancelScanHandler theCancelEvent,
            CancelScanHandler aHandlerRoutine)
        {
            // there's no other way in delegate land to concatenate NULL delegate instances
            try
            {
                // The new wrapper equals the original handler, so removal takes out its last
                // matching entry, and removing the only one leaves the field null.
                theCancelEvent -= new CancelScanHandler(aHandlerRoutine);
            }
            catch { }
        }

        // For external projects, only have access to the MAIN CancelableScanner object, not via Interfaces
        public void RemoveCancelHandler(
            ref CancelScanHandler theCancelEvent,
            CancelScanHandler aHandlerRoutine)
        {
            ((Cancelable)this).RemoveCancelHandler(ref theCancelEvent, aHandlerRoutine);
        }
        #endregion
    }
}
