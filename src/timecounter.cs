/*
 * Runs an action repeatedly or once as coroutines on ysdkscript.ins. It waits in real time, so the
 * loop keeps going while Time.timeScale is 0. startgo loops until looptime calls have run or
 * stopcour sets isstoped, and callonce runs the per-loop action once after one wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class timecounter 
{

    public float loopdotime;                    //循环1次等待秒数

    public int  looptime;                       //总计循环次数，0为无限循环,  

    private int  nowhavelooptime;               //现在已经循环的次数

    public Action callback;                   //循环结束后的回调函数,  void func()

    public Action frcallback;         //每次循环执行的函数，void func()

    /// <summary>
    /// True runs the first action at once; false waits one interval first.
    /// </summary>
    public  bool isfristcal=true;
    public timecounter(float loopwaittime,int alllooptime,Action fcallback,Action callbackend=null,bool isfristcall = true)
	{
        loopdotime =loopwaittime;
        looptime = alllooptime;
        callback =callbackend;
       frcallback =fcallback;
       isfristcal=isfristcall;
       
	}
    public bool isstoped=false;
    

    IEnumerator startcont(){

       while(true){

        if(isstoped){
            break;
        }

        if(!isfristcal){
            isfristcal = true;
             if(this.loopdotime>0){
                yield return new WaitForSecondsRealtime(this.loopdotime);
                }else{
                    yield return null;
                }   
        }
         
       
             // With loopdotime 1, looptime 3 and no initial wait, the action runs at about 0, 1
             // and 2 seconds, and the end callback follows the third call at once.
             nowhavelooptime++;
             if(loopdotime>0){

                 if(frcallback!=null)
                    frcallback();

                
                 if(nowhavelooptime>=looptime&&looptime!=0){
                     
                     stopcour();

                     if(callback!=null){
                         callback();
                     }
                     
                     break;
                 }
                 yield return new WaitForSecondsRealtime(this.loopdotime);
             }else{
                  // A non-positive interval runs the action every frame and never checks looptime,
                  // so only isstoped ends the loop.
                  if(isstoped){
                    break;
                }

                 if(frcallback!=null)
                     frcallback();
                 yield return null;
             }
          }
    
    }

    public void startgo(){

       ysdkscript.ins.StartCoroutine(startcont());
    }

    public void callonce(){

        ysdkscript.ins.StartCoroutine(fcallonce());
    }

    /// <summary>
    /// Ignores looptime, isfristcal and the end callback.
    /// </summary>
    public IEnumerator fcallonce(){

        if(this.loopdotime>0){
                yield return new WaitForSecondsRealtime(this.loopdotime);
                }else{
                    yield return null;
                } 
        if(frcallback!=null)
                   frcallback();
     }

     public void stopcour(){

        // The loop reads this flag at the top of each pass, so it ends on its next iteration.
        isstoped = true;

       ysdkscript.ins.StopCoroutine(startcont()); 
        
    }     

    void OnDestroy(){
        stopcour();
    }

}
