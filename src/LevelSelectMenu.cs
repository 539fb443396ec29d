/*
 * Builds a paged grid of level buttons. Show works out how many buttons fit on a page from the
 * grid's width and a fixed three rows, and derives the page count. It then clears the grid and
 * starts a coroutine that adds one button per level, with a short delay between buttons. Paging
 * only changes _CurrentPage, fires an Animator trigger and updates which page buttons are
 * interactable. Hide clears the buttons and plays the hide animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LevelSelectMenu : MonoBehaviour
{
    [SerializeField]
    private GridLayoutGroup _Grid;
    [SerializeField]
    private GameObject _LevelButtonPrefab;
    [SerializeField]
    private Button _PreviousPageButton;
    [SerializeField]
    private Button _NextPageButton;

    private int _CurrentPage;
    private int _MaxCountPerPage;
    private int _PageCount;
    private Coroutine _CreateLevelButtonsRoutine;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Show()
    {
        float gridWidth = _Grid.GetComponent<RectTransform>().rect.width;
        // Spacing is added once because n cells need only n-1 gaps. For example, an 800-wide grid
        // with 20+20 padding, 100-wide cells and 10 spacing fits (800-40+10)/110 = 7 cells per
        // row.
        int cellsPerRow = (int)((gridWidth - _Grid.padding.left - _Grid.padding.right + _Grid.spacing.x) / (_Grid.cellSize.x + _Grid.spacing.x));
        int rowsPerPage = 3;

        _MaxCountPerPage = cellsPerRow * rowsPerPage;
        // This rounds up: with 21 per page, 50 levels give (50+20)/21 = 3 pages.
        _PageCount = (MetaGame.Instance.Levels.TotalLevelCount() + _MaxCountPerPage - 1) / _MaxCountPerPage;
        _CurrentPage = 0;

        ClearLevelButtons();
        CreateLevelButtons();

        GetComponent<Animator>().SetBool("Visible", true);
    }

    public void Hide()
    {
        ClearLevelButtons();

        GetComponent<Animator>().SetBool("Visible", false);

        UpdatePageButtons();
    }

    public void NextPage()
    {
        if(_CurrentPage < _PageCount - 1) {
            _CurrentPage++;

            GetComponent<Animator>().SetTrigger("NextPage");
            UpdatePageButtons();
        }
    }

    public void PrevPage()
    {
        if (_CurrentPage > 0) {
            _CurrentPage--;

            GetComponent<Animator>().SetTrigger("PrevPage");
            UpdatePageButtons();
        }
    }

    public void ClearLevelButtons()
    {
        // Stops a creation still under way, so it adds no buttons to the cleared grid.
        if (_CreateLevelButtonsRoutine != null) {
            StopCoroutine(_CreateLevelButtonsRoutine);
        }
        // Forward iteration works because Destroy is deferred, so childCount and the indices do
        // not change during the loop.
        for(int i = 0; i < _Grid.transform.childCount; ++i) {
            Transform child = _Grid.transform.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    public void CreateLevelButtons()
    {
        _CreateLevelButtonsRoutine = StartCoroutine(CreateLevelButtonsCr());

        UpdatePageButtons();
    }

    IEnumerator CreateLevelButtonsCr()
    {
        Levels.Iterator it = MetaGame.Instance.Levels.GetIterator();

        while (it.MoveNext()) {
            GameObject imageObj = Instantiate(_LevelButtonPrefab, Vector3.zero, Quaternion.identity, _Grid.transform);
            LevelSelectImage levelSelectImage = imageObj.GetComponent<LevelSelectImage>();
            levelSelectImage.LevelIndex = it;

            // Each button appears 0.02 s after the previous one.
            yield return new WaitForSeconds(0.02f);
        }
    }

    void UpdatePageButtons()
    {
        if(_CurrentPage == 0) {
            _PreviousPageButton.interactable = false;
        }
        else {
            _PreviousPageButton.interactable = true;
        }

        if(_CurrentPage == (_PageCount - 1)) {
            _NextPageButton.interactable = false;
        }
        else {
            _NextPageButton.interactable = true;
        }
    }
}
