/*
 * Input check contract: a verdict per string plus a code naming the failure.
 */
using UnityEngine;

namespace ELNERA.XRPlatform {
    public interface IInputValidator {
        string Code { get; }
        bool IsValid(string input);
    }
}
