/*
 * Presents a date-of-birth picker built from year, month and day dropdowns, and records a Yes or
 * No decision from its buttons or the back key. Each time the dialog starts showing, it rebuilds
 * the year list, resets the month list to 1 to 12, and rebuilds the day list to fit the chosen
 * month. Any later change to any of the three dropdowns rebuilds the day list again. The Get
 * methods return the selected option texts, so they reflect the lists last built.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AgeVerificationDialog : DialogPresenter, IBackButton
{
    [SerializeField]
    private Button _submit;

    [SerializeField]
    private Button _cancel;

    [SerializeField]
    private Dropdown _year;
    [SerializeField]
    private Dropdown _month;
    [SerializeField]
    private Dropdown _day;

    private void Start()
    {
        _submit.OnClickAsObservable().Subscribe(_ => OnSubmit()).AddTo(gameObject);
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);

        // Each listener passes its own new index plus the other two dropdowns' current values, so
        // the day list always follows the latest year and month.
        _year.onValueChanged.AddListener(index => OnChangeDropdown(index, _month.value, _day.value));
        _month.onValueChanged.AddListener(index => OnChangeDropdown(_year.value, index, _day.value));
        _day.onValueChanged.AddListener(index => OnChangeDropdown(_year.value, _month.value, index));
    }

    private void OnChangeDropdown(int yearIndex, int monthIndex, int dayIndex)
    {
        // Indices are turned back into numbers through the option text, so every option must be a
        // plain integer, as OnShowStart builds them.
        var year = int.Parse(_year.options[yearIndex].text);
        var month = int.Parse(_month.options[monthIndex].text);
        // Day 1 only serves to fix the year and month; for example, year 2000 with month 2 gives
        // 29 days, and 2001 gives 28.
        var displayDate = new DateTime(year, month, 1);
        var daysInMonth = DateTime.DaysInMonth(displayDate.Year, displayDate.Month);
        _day.options = Enumerable.Range(1, daysInMonth).Select(x => new Dropdown.OptionData(x.ToString())).ToList();

        // Keeps the selection inside the shorter list: if day 31 (index 30) was chosen and
        // February of a non-leap year follows, the index is clamped to 27, which is day 28.
        if (_day.value > _day.options.Count - 1)
        {
            _day.value = _day.options.Count - 1;
        }
    }

    public void OnSubmit()
    {
        _decisionType = DecisionType.Yes;
    }

    public void OnCancel()
    {
        _decisionType = DecisionType.No;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        int yearRange = 100;

        // With a current year Y, the list runs from Y-99 to Y, oldest first; selecting the last
        // entry preselects the current year.
        _year.options = Enumerable.Range(DateTime.Now.Year - yearRange + 1, yearRange).Select(x => new Dropdown.OptionData(x.ToString())).ToList();
        _year.value = _year.options.Count - 1;

        _month.options = Enumerable.Range(1, 12).Select(x => new Dropdown.OptionData(x.ToString())).ToList();
        _month.value = 0;

        // Day and month are reset before the day list is rebuilt for month index 0, which is
        // January.
        _day.value = 0;
        OnChangeDropdown(_year.value, 0, 0);
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    public string GetYear()
    {
        return _year.options[_year.value].text;
    }

    public string GetMonth()
    {
        return _month.options[_month.value].text;
    }

    public string GetDay()
    {
        return _day.options[_day.value].text;
    }
}
