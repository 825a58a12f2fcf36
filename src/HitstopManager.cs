/*
 * Briefly slows global time when the player or an enemy is hit, through Time.timeScale. Waits use
 * real time, so each slowdown lasts its full duration. A player hitstop takes priority: an enemy
 * hitstop doesn't change the scale while one is running, and when an enemy hitstop ends during it,
 * the player's scale is restored instead of 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HitstopManager : MonoBehaviour
{
    [SerializeField] private float _playerHitstopScale;
    [SerializeField] private float _playerHitstopDuration;
    
    [SerializeField] private float _enemyHitstopScale;
    [SerializeField] private float _enemyHitstopDuration;
    
    private bool _playerHitstopped;
    private bool _enemyHitStopped;
    
    private IEnumerator _playerHitstop;
    private IEnumerator _enemyHitstop;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void PlayerHitstop()
    {
        // Restarting replaces the running coroutine, so repeated hits extend the slowdown instead
        // of stacking.
        if (_playerHitstopped) StopCoroutine(_playerHitstop);
        _playerHitstop = HitStop(_playerHitstopScale, _playerHitstopDuration, true);
        StartCoroutine(_playerHitstop);
    }

    public void EnemyHitstop()
    {
        if (_enemyHitStopped) StopCoroutine(_enemyHitstop);
        _enemyHitstop = HitStop(_enemyHitstopScale, _enemyHitstopDuration, false);
        StartCoroutine(_enemyHitstop);
    }
    
    private IEnumerator HitStop(float slowTo, float duration, bool player)
    {
        if(player) _playerHitstopped = true;
        else _enemyHitStopped = true;
        if (player || !_playerHitstopped) Time.timeScale = slowTo;
        yield return new WaitForSecondsRealtime(duration);
        // Runs after the real-time wait and restores normal time, or the player's scale if a
        // player hitstop is still running.
        Time.timeScale = !player && _playerHitstopped ? _playerHitstopScale : 1f;
        if(player) _playerHitstopped = false;
        else _enemyHitStopped = false;
    }
}
