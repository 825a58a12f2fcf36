/*
 * Contract with Reset and Register methods for implementing objects to provide.
 */
using UnityEngine;

public interface IResetable {
    void Reset();

    void Register();
}
