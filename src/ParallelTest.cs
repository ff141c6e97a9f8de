using System;
using System.Collections;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;

public class ParallelTest : MonoBehaviour
{
    public bool IsRoutineEmpty;
    public string result = string.Empty;

    void Start()
    {
        // Both routines append to one shared string, so result shows how the parallel runner
        // interleaves their steps.
        var pRoutin = Routine2.Parallel(Routine_1_TO_9(), Routine_A_TO_Z());
        IsRoutineEmpty = pRoutin.IsEmpty;
        // The test passes once both routines finish, and records whether the parallel routine is
        // empty before and after.
        StartCoroutine(Routine2.Serial(
            pRoutin,
            Routine2.Func(() =>
            {
                IsRoutineEmpty = pRoutin.IsEmpty;
                this.gameObject.SetActive(false);
                IntegrationTest.Pass(this.gameObject);
            })
        ));
    }

    private IEnumerator Routine_1_TO_9()
    {
        for (int i = 1; i <= 9; ++i)
        {
            yield return result += i;
        }
    }
    private IEnumerator Routine_A_TO_Z()
    {
        var alphabet = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I" };
        for (int i = 0; i < alphabet.Length; ++i)
        {
            yield return result += alphabet[i];
        }
    }
}
