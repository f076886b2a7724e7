/*
 * Holds a reference-counted object for a scope: the constructor calls Retain on it and Dispose
 * calls Release, so each pointer pairs one retain with one release.
 */
using System;

namespace Fenvarex
{
    /// <summary>
    /// 侵入型スマートポインター
    /// </summary>
    public class BMIntrusivePointer<TRefObject> : IDisposable where TRefObject : BMRefObject
    {
        public BMIntrusivePointer(TRefObject refObj)
        {
            this.refObj = refObj;
            this.refObj.Retain();
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            refObj.Release();
        }

        #endregion

        private TRefObject refObj;
    }
}
