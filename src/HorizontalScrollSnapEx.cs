/*
 * Rebuilds the pagination indicators: every descendant of Pagination is destroyed, then one
 * _paginationToggle is added for each screen.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using Unity.Linq;

public class HorizontalScrollSnapEx : HorizontalScrollSnap
{
    // ===========================================; #Field

    [SerializeField]
    GameObject _paginationToggle;

    // ===========================================; #Method

    public void SetPagination()
    {
        Pagination.Descendants().Destroy();

        for (int i = 0; i < _screens; i++)
        {
            Pagination.Add(_paginationToggle);
        }
    }
}
