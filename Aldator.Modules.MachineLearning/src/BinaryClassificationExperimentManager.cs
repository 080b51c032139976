/*
 * Trains several binary classifiers in parallel on one CSV file and collects the runs that finish.
 * RunManualExperiment takes the available algorithms, minus any excluded ones, and starts one
 * thread-pool task per algorithm. Each task calls TrainAlgorithm, which trains and evaluates a
 * model, reports the result through the progress callback and writes it into a shared concurrent
 * dictionary keyed by algorithm name. Failures and timeouts are reported through the status
 * callback, and the returned dictionary holds only the successful runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Aldator.Modules.Common;
using Microsoft.ML;
using Microsoft.ML.Data;

namespace Aldator.Modules.MachineLearning
{
    public class BinaryClassificationExperimentManager
    {
        /// <summary>
        /// Called once for each algorithm that trains and evaluates successfully, and once more
        /// with null after the run if any algorithm failed or timed out.
        /// </summary>
        public delegate void ExperimentProgressHandler(BinaryClassificationExperimentResult experimentResult);

        /// <summary>
        /// Callers here pass a readable message in the first parameter. isError is false only for
        /// the notice sent when training starts.
        /// </summary>
        public delegate void ExperimentStatusHandler(string algorithm, bool isError);

        public static async Task<ConcurrentDictionary<string, BinaryClassificationExperimentResult>> RunManualExperiment(
            string dataCollectionName,
            List<BinaryClassificationAlgorithm> binaryClassificationAlgorithmsToExclude,
            string pathToTrainingCsv,
            int maxDurationInSeconds,
            uint numberOfColumns,
            List<MachineLearningColumnMapping> columnMappings,
            ExperimentStatusHandler statusHandler,
            ExperimentProgressHandler progressHandler)
        {
            ConcurrentDictionary<string, BinaryClassificationExperimentResult> results = new ConcurrentDictionary<string, BinaryClassificationExperimentResult>();

            MLContext mlContext = new MLContext();

            // Except also drops duplicates, so with an exclusion list each algorithm appears once.
            // Without one, the available list is used as it is returned.
            List<BinaryClassificationAlgorithm> algorithms =
                (binaryClassificationAlgorithmsToExclude == null) || (binaryClassificationAlgorithmsToExclude.Count == 0)
                ? BinaryClassificationAlgorithms.GetAvailableAlgorithms()
                : BinaryClassificationAlgorithms.GetAvailableAlgorithms().Except(binaryClassificationAlgorithmsToExclude).ToList();

            // The token is passed to Task.Run, which only stops tasks that have not started yet.
            // Training that is already running is bounded separately by the delay race in
            // TrainAlgorithm.
            var trainingTaskCancellationSource = new CancellationTokenSource(TimeSpan.FromSeconds(maxDurationInSeconds));
            var trainingTaskCancellationToken = trainingTaskCancellationSource.Token;
            List<Task> trainingTasks = new List<Task>();

            try
            {
                foreach (BinaryClassificationAlgorithm trainer in algorithms)
                {
                    var task = Task
                        .Run(async () =>
                        {
                            // A false return means a timeout or an error that statusHandler has
                            // already reported. It is turned into an exception so that this task
                            // ends faulted.
                            if (!await TrainAlgorithm(
                                dataCollectionName,
                                pathToTrainingCsv,
                                numberOfColumns,
                                columnMappings,
                                statusHandler,
                                progressHandler,
                                results,
                                trainer,
                                maxDurationInSeconds)) throw new OperationCanceledException();
                        }, trainingTaskCancellationToken)
                        .ContinueWith((t) =>
                        {
                            // Rethrowing makes the continuation itself faulted, which is what lets
                            // Task.WhenAll surface the failure. Without it, the continuation would
                            // complete normally and failures would never reach the catch below.
                            if (t.IsFaulted || t.Exception != null || t.IsCanceled)
                            {
                                throw new OperationCanceledException();
                            }
                        });
                    trainingTasks.Add(task);
                }
                // WhenAll waits for every task before throwing, so results already holds every
                // successful algorithm when the catch runs.
                await Task.WhenAll(trainingTasks);
            }
            catch (Exception ex)
            {
                // Runs once, however many algorithms failed. The successful results are still
                // returned afterwards.
                statusHandler.Invoke($"Some algorithms didn't complete training in the alloted time. If you provided a small dataset, algorithms may fail to train completely. If you provided a larger dataset, you can increase the max training duration and try again.\r\n({ex.Message})", true);
                progressHandler.Invoke(null);
            }
            return results;
        }

        /// <summary>
        /// Returns true only after the result has been reported and stored. Every failure path
        /// reports through statusHandler and returns false instead of throwing.
        /// </summary>
        private static async Task<bool> TrainAlgorithm(
           string dataCollectionName,
           string pathToTrainingCsv,
           uint numberOfColumns,
           List<MachineLearningColumnMapping> columnMappings,
           ExperimentStatusHandler statusHandler,
           ExperimentProgressHandler progressHandler,
           ConcurrentDictionary<string, BinaryClassificationExperimentResult> results,
           BinaryClassificationAlgorithm trainer,
           int maxDurationInSeconds)
        {
            try
            {
                statusHandler.Invoke("Training in progress...", false);
                var experiment = new BinaryClassificationExperiment();
                BinaryClassificationPredictionModel predictionModel = null;
                var task = Task.Run(() =>
                {
                    predictionModel = experiment.BuildAndTrain(pathToTrainingCsv, numberOfColumns, columnMappings, BinaryClassificationAlgorithms.GetTrainer(trainer));
                });
                // Races training against a timer. With maxDurationInSeconds = 30 the delay is
                // 30000 ms. If the timer wins, only the wait ends: the training task is not
                // stopped and keeps running.
                if (await Task.WhenAny(task, Task.Delay(1000 * maxDurationInSeconds)) == task)
                {
                    // Awaiting the finished task rethrows any exception from BuildAndTrain into
                    // the catch below.
                    await task;
                }
                else
                {
                    statusHandler.Invoke($"At least one algorithm training did not complete in time. Select different algorithms or increase the training duration.", true);
                    return false;
                }
                if (predictionModel == null)
                {
                    throw new Exception("The prediction model was not initialized properly.");
                }
                var metrics = experiment.EvaluateNonCalibrated(predictionModel, numberOfColumns, columnMappings);

                var result = new BinaryClassificationExperimentResult
                {
                    DataType = GetDataType(numberOfColumns),
                    PredictionModel = predictionModel,
                    Metrics = metrics,
                    Algorithm = trainer,
                    DataCollectionName = dataCollectionName
                };

                progressHandler.Invoke(result);

                // Keys come from the algorithm's name, so each algorithm gets its own entry.
                // ConcurrentDictionary allows these writes from the parallel tasks.
                results[trainer.ToString()] = result;

                return true;
            }
            catch (Exception ex) {
                Console.WriteLine(ex.ToString());
                statusHandler.Invoke($"Training of {trainer} failed: {ex.Message}", true);
                return false;
            }
        }

        /// <summary>
        /// Maps a CSV column count n to the row type BinaryClassificationData{n-1}; for example, 5
        /// columns give BinaryClassificationData4. Counts outside 3 through 16 fall back to
        /// BinaryClassificationData.
        /// </summary>
        private static Type GetDataType(uint numberOfColumns)
        {
            switch(numberOfColumns)
            {
                case 3:
                    return typeof(BinaryClassificationData2);
                case 4:
                    return typeof(BinaryClassificationData3);
                case 5:
                    return typeof(BinaryClassificationData4);
                case 6:
                    return typeof(BinaryClassificationData5);
                case 7:
                    return typeof(BinaryClassificationData6);
                case 8:
                    return typeof(BinaryClassificationData7);
                case 9:
                    return typeof(BinaryClassificationData8);
                case 10:
                    return typeof(BinaryClassificationData9);
                case 11:
                    return typeof(BinaryClassificationData10);
                case 12:
                    return typeof(BinaryClassificationData11);
                case 13:
                    return typeof(BinaryClassificationData12);
                case 14:
                    return typeof(BinaryClassificationData13);
                case 15:
                    return typeof(BinaryClassificationData14);
                case 16:
                    return typeof(BinaryClassificationData15);
                default:
                    return typeof(BinaryClassificationData);
            }
        }
    }
}
