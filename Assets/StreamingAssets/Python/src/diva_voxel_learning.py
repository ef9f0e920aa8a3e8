"""Diva's voxel-learning link, shared by diva-training.py and diva-inference.py.

Diva (ContextCommunication) listens on TCP and starts the script, which connects as the client. Every text
field is a 64-byte zero-padded ASCII frame; data follows as raw bytes, one byte per voxel. The classifier is a
random forest: decision trees fitted on bootstrap samples of the labelled voxels' feature values, which vote.
"""
import argparse
import random
import socket
import time
from collections import Counter

FRAME = 64
TREES = 10


def arguments():
    parser = argparse.ArgumentParser()
    parser.add_argument("--server-name", default="127.0.0.1")
    parser.add_argument("--server-port", type=int, required=True)
    parser.add_argument("--classifier", required=True)
    # The panel's 1 to 10: how deep the trees may grow, i.e. how finely training may split the features.
    parser.add_argument("--classification-strength", type=int, default=5)
    return parser.parse_args()


def connect(args):
    # Diva starts listening on a thread just before it starts the script: the first tries may be refused.
    deadline = time.monotonic() + 30
    while True:
        try:
            return socket.create_connection((args.server_name, args.server_port))
        except OSError:
            if time.monotonic() > deadline:
                raise
            time.sleep(0.1)


def receive(connection, size):
    data = bytearray()
    while len(data) < size:
        chunk = connection.recv(min(size - len(data), 1 << 20))
        if not chunk:
            raise ConnectionError("closed after %d of %d bytes" % (len(data), size))
        data += chunk
    return bytes(data)


def receive_text(connection):
    return receive(connection, FRAME).rstrip(b"\0").decode("ascii")


def receive_arrays(connection, count, size):
    """count arrays of size bytes, each after its name: {name: bytes}, in the order sent."""
    arrays = {}
    for _ in range(count):
        name = receive_text(connection)
        arrays[name] = receive(connection, size)
    return arrays


def gini(classes, n):
    return 1 - sum((c / n) ** 2 for c in classes.values())


def fit(rows, labels, depth, rng):
    """A leaf is a class; a node (feature, threshold, lower, higher) sends a row with row[feature] <= threshold
    to lower, the threshold lying halfway between two values seen. Each node tries the square root of the
    features' count, drawn at random."""
    classes = Counter(labels)
    best = None
    if depth > 0 and len(classes) > 1:
        features = range(len(rows[0]))
        for f in rng.sample(features, max(1, round(len(features) ** 0.5))):
            by_value = {}
            for row, label in zip(rows, labels):
                by_value.setdefault(row[f], Counter())[label] += 1
            lower, n_lower, values = Counter(), 0, sorted(by_value)
            for value, next_value in zip(values, values[1:]):
                lower.update(by_value[value])
                n_lower += sum(by_value[value].values())
                n_higher = len(rows) - n_lower
                score = n_lower * gini(lower, n_lower) + n_higher * gini(classes - lower, n_higher)
                if best is None or score < best[0]:
                    best = (score, f, (value + next_value) / 2)
    if best is None:
        return classes.most_common(1)[0][0]
    _, f, threshold = best
    low = [i for i, row in enumerate(rows) if row[f] <= threshold]
    high = [i for i, row in enumerate(rows) if row[f] > threshold]
    return (f, threshold, fit([rows[i] for i in low], [labels[i] for i in low], depth - 1, rng),
            fit([rows[i] for i in high], [labels[i] for i in high], depth - 1, rng))


def train(rows, labels, depth):
    rng = random.Random(0)
    forest = []
    for _ in range(TREES):
        picks = [rng.randrange(len(rows)) for _ in rows]
        forest.append(fit([rows[i] for i in picks], [labels[i] for i in picks], depth, rng))
    return forest


def classify(forest, row):
    votes = Counter()
    for node in forest:
        while isinstance(node, tuple):
            node = node[2] if row[node[0]] <= node[1] else node[3]
        votes[node] += 1
    return votes.most_common(1)[0][0]
