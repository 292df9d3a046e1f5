/*
 * Saves, restores or defaults a SaveSubset of state through XML writers and readers.
 */
using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    public interface ISaveTarget : IDisposable
    {
        void Save(XmlWriter writer, SaveSubset saveWhat);

        void Restore(XmlReader reader, SaveSubset restoreWhat);

        void Default(SaveSubset defaultWhat);
    }
}
