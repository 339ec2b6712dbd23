/*
 * Drives the machine from Update. While running, it ticks until PC reaches 1, which the program's
 * closing GOTO 0 produces, so each frame executes one full pass. Physics simulation is switched
 * off at Start, and F1 returns to the Launcher scene.
 */
using UnityEngine;
using System.Threading;
using UnityEngine.SceneManagement;
using TELVOZO.Image.BMP;

public class Player : MonoBehaviour
{
    public ItiMachine vm;
    public bool isRunning;
    public Thread thread;
    public GPUDriver gpu;
    private int buffer1,buffer2;
    public void Start(){
        Physics.autoSimulation = false;
        Physics2D.autoSimulation = false;
    }
    public void Run(){
        isRunning = true;
    }
    public void Stop()
    {
        isRunning = false;
    }
    
    // Update is called once per frame
    void Update()
    {
        if(Input.GetKey(KeyCode.F1)){
            SceneManager.LoadScene("Launcher");
        }
        buffer1 = 0;
        buffer2 = 0;
        if (isRunning)
        {
            while (true)
            {
                vm.Tick();
                if(vm.PC == 1){
                    break;
                }

                // A change in cell 7 enqueues it together with cell 8 to the GPU. buffer1 restarts
                // at 0 each frame.
                if(vm.memory[7]!=buffer1){
                    buffer1 = vm.memory[7];
                    gpu.buffer1.Enqueue(buffer1);

                    buffer2 = vm.memory[8];
                    gpu.buffer2.Enqueue(buffer2);
                }
            }
            
            
        }
    }
}
