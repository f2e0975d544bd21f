/*
 * Draws a line chart of the player's per-game or per-word average scores on the profile screen,
 * and switches between the two series when a tab is clicked. The click handlers only turn the
 * chart off and clear _initialized. The next FixedUpdate then rebuilds everything once: it resizes
 * the chart to the container, fills the score labels, picks a padded y range and adds the points.
 * When the chosen list is empty or averages below 1, a disabled-state object is shown instead. A
 * short coroutine then reveals just the two y-axis labels under their shared parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using frame8.Logic.Misc.Other.Extensions;
using UnityEngine;

using DG.Tweening;
using TMPro;
using XCharts;

public class ProfileScreenV2GraphWrapper : MonoBehaviour
{
    [SerializeField] private LineChart lineChart;
    private RectTransform _containerRectTransform;

    [SerializeField] private GameObject gameSelectedIndicator;
    [SerializeField] private TMP_Text gameSelectedText;

    [SerializeField] private GameObject wordSelectedIndicator;
    [SerializeField] private TMP_Text wordSelectedText;

    [SerializeField] private Transform axisTextY0;
    [SerializeField] private Transform axisTextY1;

    [SerializeField] private TMP_Text avgScoreText;
    [SerializeField] private TMP_Text highestScoreText;

    [SerializeField] private GameObject disabledStateGo;

    private Color _notSelecedColor = new Color(1f, 1f, 1f, 0.8f);
    private Color _selectedColor = new Color(1f, 1f, 1f);

    private List<float> GameAverageScoreData => Game.AverageGameScoreList;
    private List<float> WordAverageScoreData => Game.AverageWordScoreList;
    
    private bool _gameSelected = false;
    private bool _initialized = false;

    /// <summary>
    /// Returns the smallest value by linear scan; an empty list throws on the first index, so
    /// callers must check Count first, as FixedUpdate does.
    /// </summary>
    private float MinInList( List<float> floatingList)
    {
        float result = floatingList[0];
 
        for (int i = 1; i < floatingList.Count; i++)
        {
            if (result > floatingList[i])
                result = floatingList[i];
        }
        return result;
    }
    
    /// <summary>
    /// Mirror of MinInList that returns the largest value, with the same non-empty precondition.
    /// </summary>
    private float MaxInList( List<float> floatingList)
    {
        float result = floatingList[0];
        
        for (int i = 1; i < floatingList.Count; i++)
        {
            if (result < floatingList[i])
                result = floatingList[i];
        }
        return result;
    }

    /// <summary>
    /// The chart starts disabled so nothing is drawn until FixedUpdate has loaded data.
    /// </summary>
    private void Awake()
    {
        DisableChart();
    }
    
    /// <summary>
    /// An empty list divides 0 by 0 and returns NaN, so the caller below checks for an empty list
    /// before the "&lt; 1" check.
    /// </summary>
    private float AvgOfList(List<float> floatingList)
    {
        float total = 0f;
        
        for (int i = 0; i < floatingList.Count; i++)
        {
            total += floatingList[i];
        }

        return total / floatingList.Count;
    }

    private void FixedUpdate()
    {
        // One-shot build: the click handlers clear _initialized, so the chart is rebuilt on the
        // first physics tick after each tab switch and left alone otherwise.
        if (!_initialized)
        {
            _initialized = true;

            _containerRectTransform = GetComponent<RectTransform>();
            var chartTransform = lineChart.gameObject.GetComponent<RectTransform>();
            // Width follows the container minus 20 units and height is kept; this runs on every
            // rebuild, so a resized container is picked up.
            chartTransform.sizeDelta =
                new Vector2(_containerRectTransform.rect.width - 20, chartTransform.rect.height);

            // Old points are cleared first so points from the previous tab don't stay on the
            // chart.
            lineChart.series.ClearData();
            
            List<float> graphDataList;
            
            if (_gameSelected)
            {
                gameSelectedIndicator.SetActive(true);
                wordSelectedIndicator.SetActive(false);
                
                graphDataList = GameAverageScoreData;
                
                avgScoreText.text = "Average Score: " + Game.GetAverageGameScore().ToString();
            }
            else
            {
                gameSelectedIndicator.SetActive(false);
                wordSelectedIndicator.SetActive(true);
                
                graphDataList = WordAverageScoreData;
                
                avgScoreText.text = "Average Score: " + Game.GetAverageWordScore().ToString();
            }

            highestScoreText.text = Game.HighestScore.ToString();

            // validate if needed
            if (graphDataList.Count == 0 || AvgOfList(graphDataList) < 1f)
            {
                disabledStateGo.SetActive(true);
            }
            else
            {
                disabledStateGo.SetActive(false);
                
                
                // Y range: the minimum is lowered by 35% and floored, and the maximum is raised by
                // 5% and ceiled. Example: min 10 and max 20 give 6.5 → 6 and 21 → 21; the span of
                // 15 then grows to 18, so the axis runs from 6 to 24.
                float tempVal = MinInList(graphDataList);
                tempVal = tempVal - tempVal * 0.35f;
                int yMin = Mathf.FloorToInt(tempVal);
                
                float tempVal2 = MaxInList(graphDataList);
                tempVal2 = tempVal2 * 0.05f + tempVal2; 
                int yMax = Mathf.CeilToInt(tempVal2);

                // Grows the span until it is divisible by 9, so the range splits into nine
                // whole-number steps.
                while((yMax - yMin) % 9 != 0)
                {
                    yMax++;
                }

                lineChart.yAxises[0].min = yMin;
                lineChart.yAxises[0].max = yMax;

                // lists contents
                foreach (var val in graphDataList)
                {
                    lineChart.AddData(0, val);
                }

                // Series shorter than three points are padded by repeating the last value: one
                // point gets two copies and two points get one, giving three points in all.
                if (graphDataList.Count < 3)
                {
                    for (int i = 3; i > graphDataList.Count ; i--)
                    {
                        lineChart.AddData(0, graphDataList[graphDataList.Count-1]);
                    }
                }
                
                lineChart.xAxises[0].max = 0;
            }

            lineChart.enabled = true;
            // The axis labels are adjusted after a 0.1 second delay, not in this frame.
            StartCoroutine(EnableAxisAfterEof());
        }
    }

    /// <summary>
    /// Activates the label parent, hides every child under it, then re-enables only the two y
    /// labels, so any other labels there stay hidden.
    /// </summary>
    private IEnumerator EnableAxisAfterEof()
    {
        yield return new WaitForSeconds(0.1f);
        
        axisTextY0.parent.gameObject.SetActive(true);
        
        foreach (var singleChild in axisTextY0.parent.GetChildren())
        {
            singleChild.gameObject.SetActive(false);
        }
        
        axisTextY0.gameObject.SetActive(true);
        axisTextY1.gameObject.SetActive(true);
    }

    private void DisableChart()
    {
        lineChart.enabled = false;
    }
    
    /// <summary>
    /// Game tab: logs a tracking event, hides the chart and marks it stale so FixedUpdate redraws
    /// it with game averages.
    /// </summary>
    public void OnClickGame()
    {

        Track.TrackCounter("main","footer", "profile","game_stat","","","","","");
        DisableChart();
        
        _gameSelected = true;
        _initialized = false;
    }
    
    /// <summary>
    /// Word tab counterpart of OnClickGame; the redraw uses word averages.
    /// </summary>
    public void OnClickWord()
    {
        Track.TrackCounter("main","footer", "profile","word_stat","","","","","");
        DisableChart();

        _gameSelected = false;
        _initialized = false;
    }
}
