/*
 * Maps keyboard state into the virtual machine's memory. SetupDriver looks up six input cells by
 * variable name, and Update writes each key's state into its cell every frame, where the running
 * program can read it.
 */
using System.Collections.Generic;
using UnityEngine;
using TELVOZO.Image.BMP;

public class InputDriver : MonoBehaviour
{
    public ItiMachine vm;
    public uint horizontalAddr;
    public uint verticalAddr;
    public uint fireAddr;
    public uint waterAddr;
    public uint earthAddr;
    public uint airAddr;
    /// <summary>
    /// Each name found in the table replaces its address. A missing name leaves the field as it
    /// was, which is 0 on a new component, so that input then writes memory cell 0.
    /// </summary>
    public void SetupDriver(Dictionary<string,uint> variables){
        if(variables.ContainsKey("input.horizontal")){
            horizontalAddr = variables["input.horizontal"];
        }
        if(variables.ContainsKey("input.vertical")){
            verticalAddr = variables["input.vertical"];
        }
        if(variables.ContainsKey("input.fire")){
            fireAddr = variables["input.fire"];
        }
        if(variables.ContainsKey("input.water")){
            waterAddr = variables["input.water"];
        }
        if(variables.ContainsKey("input.earth")){
            earthAddr = variables["input.earth"];
        }
        if(variables.ContainsKey("input.air")){
            airAddr = variables["input.air"];
        }
    }
    void Update()
    {
        // D is tested first, so holding D and A together gives 1. Likewise W wins over S below.
        if(Input.GetKey(KeyCode.D))
        {
            vm.memory[horizontalAddr] = 1;
        }else if(Input.GetKey(KeyCode.A)){
            vm.memory[horizontalAddr] = -1;
        }else{
            vm.memory[horizontalAddr] = 0;
        }
        if(Input.GetKey(KeyCode.W))
        {
            vm.memory[verticalAddr] = 1;
        }else if(Input.GetKey(KeyCode.S)){
            vm.memory[verticalAddr] = -1;
        }else{
            vm.memory[verticalAddr] = 0;
        }

        // Button cells hold 1 while the key is down and 0 otherwise.
        if(Input.GetKey(KeyCode.Return)){
            vm.memory[fireAddr] = 1;
        }else{
            vm.memory[fireAddr] = 0;
        }

        if(Input.GetKey(KeyCode.Space)){
            vm.memory[waterAddr] = 1;
        }else{
            vm.memory[waterAddr] = 0;
        }

        if(Input.GetKey(KeyCode.E)){
            vm.memory[earthAddr] = 1;
        }else{
            vm.memory[earthAddr] = 0;
        }
        
        if(Input.GetKey(KeyCode.F)){
            vm.memory[airAddr] = 1;
        }else{
            vm.memory[airAddr] = 0;
        }

    }
}
