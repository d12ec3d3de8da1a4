using UnityEngine;

namespace ELNERA.BaseVR
{
}
