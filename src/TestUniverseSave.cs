/*
 * Debug behaviour: pressing M reads GameUniverse.isValid, and RunTest blocks the calling thread
 * for about three seconds while a thread-pool task awaits three one-second delays and then logs.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

public class TestUniverseSave : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M)) {
            var valid = GameUniverse.isValid;
        }
    }

    void RunTest()
    {
        Task task = Task.Run(TestDelay);
        task.Wait();
    }

    async Task TestDelay()
    {
        int cycles = 0;
        while (cycles < 3) {
            cycles++;
            await Task.Delay(1000);
        }

        Debug.Log("Done!");
    }
}
