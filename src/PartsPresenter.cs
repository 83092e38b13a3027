/*
 * Empty abstract base class for the page-driven header parts.
 */
using UnityEngine;

public abstract class PartsPresenter : MonoBehaviour
{

}
