/*
 * Exercises the TaskUtilities wait helpers against this class's own events. Each call gets a
 * subscribe delegate, an unsubscribe delegate and a trigger. The tests check that the reply or
 * event args come back, that a missing reply ends in TimeoutException, and that the handler is
 * removed in both cases.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.Flex.Core.Utilities;
using Xunit;

namespace EVTEVO.Tests.FlexCore
{
    public class TaskUtilitiesTests
    {
        private event Action<string> Response;
        private event EventHandler<UnhandledExceptionEventArgs> Notified;

        [Fact]
        public async Task WaitForResponseReturnsTheReplyAndDetaches()
        {
            var reply = await TaskUtilities.WaitForResponseAsync<string>(
                h => Response += h, h => Response -= h,
                () => Task.Run(() => Response?.Invoke("ack")));
            Assert.Equal("ack", reply);
            // Response is null only if the helper removed its handler, which proves it detached
            // after the reply arrived.
            Assert.Null(Response);
        }

        [Fact]
        public async Task WaitForResponseTimesOutWhenNoReplyComes()
        {
            await Assert.ThrowsAsync<TimeoutException>(() => TaskUtilities.WaitForResponseAsync<string>(
                h => Response += h, h => Response -= h, () => Task.CompletedTask, 100));
            Assert.Null(Response);
        }

        [Fact]
        public async Task WaitForEventReturnsTheEventArgs()
        {
            var args = new UnhandledExceptionEventArgs("x", false);
            var result = await TaskUtilities.WaitForEventAsync<UnhandledExceptionEventArgs>(
                h => Notified += h, h => Notified -= h,
                () => Task.Run(() => Notified?.Invoke(this, args)));
            Assert.Same(args, result);
        }
    }
}
