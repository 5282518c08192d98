using System;

namespace CalvaVo.FieldSoftware
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Disposes the object when it is disposable; null is passed over.
        /// </summary>
        public static void SafeDispose(this object value)
        {
            var disposable = value as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
