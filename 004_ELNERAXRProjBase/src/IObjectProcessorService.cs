/*
 * Runs object processing over the hierarchy under a given root transform.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public interface IObjectProcessorService
    {
        void Process(Transform root);
    }
}
